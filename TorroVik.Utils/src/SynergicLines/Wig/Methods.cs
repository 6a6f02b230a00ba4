using System;
using System.Collections.Generic;
using System.Net.Http;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Json;

using Newtonsoft.Json;
using TorroVik.Utils.Enums;

namespace TorroVik.Utils.SynergicLines.Wig
{
    #region WigSynergicLines
    public class WigParameter
    {
        //AC or DC
        public string type;

        //Ampere
        public double power;

        //Voltage
        public double voltage;

        //Filler rod consumption
        public double fillerConsumption;

        //Bead length
        public double beadLength;

        //Time
        public double weldingTime;

        //cm/min
        public double speed;

        //Größe der Gasdüse
        public int nozzle;
    }

    public class WigSynergicLine
    { 
        //Grundmaterial um Schweissbar zu machen Auswahl
        //enum: Stahl_unlegiert_20 Stahl_unlegiert_20_50 Stahl_unlegiert_50 Al-Mg_EN_AW-5184 Al-Mg_EN_AW-5082_5250 Al-Mg_EN_AW-5251 Al-Mg_EN_AW-5554_5556_5754_5086 Al-Mg_EN_AW-5356 CrNi_Stahl 
        public Enum_Grundmaterial material;

        //Blechstärke von / bis muss auf Elektrode limitiert werden
        //unit: mm
        public double materialThikness;

        //Nahtform Auswahl
        public Enum_Nahtform seamtype;

        // Füllstabdurchmesser wege limitierung Füllstab 
        //unit: mm
        public double fillerThikness;

        // unit: mm Elektodendurchmesser Auswahl
        public double electrodeDiameter;

        //Gas  Auswahl
        public string gas;

        //Polarity / Half Wave
        public string polarity;

        // Power - Voltage - Filler Conpunption  to TPSi Parameters
        public List<WigParameter> parameter;

        //Anschweißlänge in mm*/ per meter / 100
        //unit: mm -> m
        public double throatThicknessdefault;

        //unit: %
        public string posWave;

        //unit: %
        public string negWave;

        //unit: %
        public int balance;

        //unit: Hz
        public int frequence;
    }

    public class WigSynergicLineHelper
    {       
        #region Synergic lines
        public List<WigSynergicLine> synergicLines { get; set; }

        public void ReadSynergicFiles()
        {
          
            string backup = "TorroVik.Utils.SynergicLines.Wig.synergiclines_wig.json";
            var assembly = typeof(SynergicLineHelper).GetTypeInfo().Assembly;
            string result = "";

            using (Stream stream = assembly.GetManifestResourceStream(backup))
            using (StreamReader reader = new StreamReader(stream))
            {
                result = reader.ReadToEnd().ToString();
            }

            var linelist = JsonConvert.DeserializeObject<WigSynergicLines>(result);
            this.synergicLines =linelist.synergiclines;
        
        }

        #endregion
    }

    public class WigSynergicLines
    {
        public List<WigSynergicLine> synergiclines;
    }
    #endregion


}
