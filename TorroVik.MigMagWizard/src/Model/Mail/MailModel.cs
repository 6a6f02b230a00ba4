/*
 * Defines the serializable payload for exchanging a weld solution: MailModel and small nested
 * types whose public lower-case fields are what Json.NET reads and writes. The MigMagModel
 * constructor flattens a model into ids, flags and numbers. GetMigMagModelAsync reverses this: it
 * loads the local synergic-line files, finds the line whose humanID matches curveid, and rebuilds
 * materials, seam, beads and process from the payload plus that line. Scanned materials travel as
 * keys into embedded JSON lists and are resolved back to product names or entries on import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorroVik.MigMagWizard.Helper;
using TorroVik.MigMagWizard.Model;
using TorroVik.MigMagWizard.ViewModel.SubViewModels;
using TorroVik.Utils;
using TorroVik.Utils.Resources;

namespace TorroVik.MigMagWizard.Model.Mail
{
    public class MailModel
    {
        public string wizardtype;
        public string curveid;
        public string workingposition;
        public Powersource powersource;
        public Metal metal;
        public Scanparameter wire;
        public Scanparameter gas;
        public Seam seam;
        /// <summary>
        /// Initialized here so that a payload without weldingparams still gives a Count of 0 in
        /// GetMigMagModelAsync.
        /// </summary>
        public List<WeldingParams> weldingparams = new List<WeldingParams>();

        public MailModel()
        {
        }

        /// <summary>
        /// Sends wire and gas as a plain name with scanned false when no product name is set.
        /// Otherwise it sends the product's key with scanned true; an unmatched product name gives
        /// key "" but still scanned true.
        /// </summary>
        public MailModel(MigMagModel model)
        {
            wizardtype = "mag";
            curveid = model.SynergicID.ToString();
            workingposition = model.Position;
            powersource = new Powersource(model.SqName);
            metal = new Metal(model);
            if (string.IsNullOrEmpty(model.Filler_ProductName))
            {
                wire = new Scanparameter(model.Filler_en, false);
            }
            else
            {
                wire = new Scanparameter(getKeyFiller(model.Filler_ProductName), true);
            }
            if (string.IsNullOrEmpty(model.GasProductName))
            {
                gas = new Scanparameter(model.Gas, false);
            }
            else
            {
                gas = new Scanparameter(getKeyGas(model.GasProductName), true);
            }
            seam = new Seam(model);
            foreach (var beadModel in model.Beads)
            {
                weldingparams.Add(new WeldingParams(beadModel));
            }
        }

        /// <summary>
        /// Returns null when wizardtype is not "mag", when curveid is "0" or empty, when no loaded
        /// line has a matching humanID, or when a metal or seam enum fails to parse. Filler names,
        /// diameter, gas, process, property and host parameters come from the matched line, not the
        /// payload. The payload itself adds position, power source, materials, seam, temperatures
        /// and beads.
        /// </summary>
        public async System.Threading.Tasks.Task<MigMagModel> GetMigMagModelAsync()
        {
            if (isValideMailModel())
            {
                SynergicLineHelper helper = new SynergicLineHelper();
                await helper.ReadFullLocalSynergicFilesAsync();

                Torvavel.Synergiclines.Synergiclines.Synergicline line = helper.synergicLines.synergiclines.Where((x) => x.humanID.ToString() == curveid).FirstOrDefault();
                if (line == null) return null;

                MigMagModel model = new MigMagModel();
                model.QrMaterial = new QrMaterial();

                model.SynergicID = line.humanID;
                model.Position = workingposition;
                model.SqName = powersource.GetNameByID();


                // convertMetal and convertSeam call Enum.Parse, which throws ArgumentException on
                // an unknown name, or its subclass ArgumentNullException on null. Catching it
                // turns a bad payload into a null result instead of an exception.
                try
                {
                    model = convertMetal(model);
                    model = convertSeam(model);
                }
                catch (ArgumentException)
                {
                    return null;
                }
                model = convertWire(model, line);
                model = convertGas(model, line);
                model.Beads = convertWeldingParameter(model);
                model.Process = ProcessNamen.Weldingmode2Process(line.weldingmode.ToString());
                model.Property = line.property;
                // Layer equals the number of beads sent, which is the length of model.Beads.
                model.Layer = weldingparams.Count;
                model.Parameters = line.hostParameter;

                return model;
            }
            return null;
        }

        private BeadModel[] convertWeldingParameter(MigMagModel model)
        {
            BeadModel[] parameter = new BeadModel[weldingparams.Count];
            for (int i = 0; i < parameter.Length; i++)
            {
                WeldingParams weldingparam = weldingparams[i];
                parameter[i] = new BeadModel(weldingparam.vd, weldingparam.tp, weldingparam.crosssection);
            }
            return parameter;
        }

        private MigMagModel convertGas(MigMagModel model, Torvavel.Synergiclines.Synergiclines.Synergicline line)
        {
            model.Gas = line.gas;
            if (gas.scanned)
            {
                // For a scanned gas, the key is resolved through the "Gas" resource; an unknown
                // key leaves GasProductName null.
                model.GasProductName = getProduktnameGas(gas.id);
            }
            return model;
        }

        private string getProduktnameGas(string id)
        {
            List<QrFiller> materials = Components.GetQRFillerMaterials("Gas");
            int i = materials.FindIndex((m) => m.key == id);
            if (i >= 0)
            {
                return materials[i].pname;
            }
            return null;
        }

        private MigMagModel convertWire(MigMagModel model, Torvavel.Synergiclines.Synergiclines.Synergicline line)
        {
            // Takes the line's first and second material names and its first diameter entry. The
            // diameter text may use a decimal comma, which is replaced so that invariant parsing
            // accepts it: "1,2" becomes 1.2.
            model.Filler_en = line.material[0].name;
            model.Filler_aws = line.material[1].name;
            if (wire.scanned)
            {
                model.Filler_ProductName = getProduktnameDraht(wire.id);
            }
            model.DiameterMetrisch = double.Parse(line.diameter[0].name.Replace(",", "."), CultureInfo.InvariantCulture);
            return model;
        }

        private string getProduktnameDraht(string id)
        {
            List<QrFiller> materials = Components.GetQRFillerMaterials("Zusatzmaterial");
            int i = materials.FindIndex((m) => m.key == id);
            if (i >= 0)
            {
                return materials[i].pname;
            }
            return null;
        }

        private MigMagModel convertSeam(MigMagModel model)
        {
            // Enum.Parse is case-sensitive here, so seamtype must exactly match an Enum_Nahtform
            // member name, as written by Seam's constructor through ToString.
            model.Seamtype = (Utils.Enums.Enum_Nahtform)Enum.Parse(typeof(Utils.Enums.Enum_Nahtform), seam.seamtype);
            var parameter = seam.parameter;
            model.MaterialThickness = parameter.t;
            model.ThroatThickness = parameter.a;
            model.Gap = parameter.b;
            model.Angle = parameter.alpha;
            model.Reinforcement = parameter.h;
            model.RootFace = parameter.c;
            model.Width = parameter.w;
            model.Seamdistance = parameter.s;
            return model;
        }

        private MigMagModel convertMetal(MigMagModel model)
        {
            // Both values at zero means IsT85Visible is false, matching the zeros the Metal
            // constructor writes in that case. A real range of 0 to 0 therefore cannot be told
            // apart from a hidden one.
            if (metal.tmin == 0 && metal.tmax == 0)
            {
                model.IsT85Visible = false;
            }
            else
            {
                model.IsT85Visible = true;
                model.CurrentTmin = metal.tmin;
                model.CurrentTmax = metal.tmax;
            }
            if (metal.scanned)
            {
                // Replaces the empty QrMaterial set in GetMigMagModelAsync with the entry for the
                // key, or with null if the key is unknown; Basematerial is not set in this branch.
                model.QrMaterial = searchQR(metal.id);
            }
            else
            {
                model.Basematerial = (Utils.Enums.Enum_Grundmaterial)Enum.Parse(typeof(Utils.Enums.Enum_Grundmaterial), metal.id);
            }
            return model;
        }

        private QrMaterial searchQR(string id)
        {
            List<QrMaterial> materials = Components.GetQRBaseMaterials("Grundmaterial");
            int i = materials.FindIndex((m) => m.key == id);
            if (i >= 0)
            {
                return materials[i];
            }
            return null;
        }

        private bool isValideMailModel()
        {
            // Only wizardtype and curveid are checked here.
            if (wizardtype != "mag") return false;
            if (curveid == "0" || curveid == "") return false;
            return true;
        }

        private string getKeyGas(string gasProductName)
        {
            // Linear search that returns the first matching key, or "" when no entry has this
            // product name.
            foreach (var item in Components.GetQRGas("Gas"))
            {
                if (item.pname == gasProductName)
                {
                    return item.key;
                }
            }
            return "";
        }

        private string getKeyFiller(string filler_ProductName)
        {
            foreach (var item in Components.GetQRFillerMaterials("Zusatzmaterial"))
            {
                if (item.pname == filler_ProductName)
                {
                    return item.key;
                }
            }
            return "";
        }
    }

    public class Metal
    {
        public string id;
        public bool scanned;
        public int tmin;
        public int tmax;

        public Metal()
        {

        }

        public Metal(MigMagModel model)
        {
            // A base material of Unbekannt marks a scanned material, so the QR key is stored with
            // scanned true; otherwise the enum member name is stored with scanned false.
            if (model.Basematerial != Utils.Enums.Enum_Grundmaterial.Unbekannt)
            {
                id = model.Basematerial.ToString();
                scanned = false;
            }
            else
            {
                id = model.QrMaterial.key;
                scanned = true;
            }
            if (model.IsT85Visible)
            {
                tmin = model.CurrentTmin;
                tmax = model.CurrentTmax;
            }
            else
            {
                tmin = 0;
                tmax = 0;
            }
            
        }
    }

    public class Powersource
    {
        public string id;
        public string name;
        public Powersource()
        {

        }

        public Powersource(string sqName, string id)
        {
            name = sqName;
            this.id = id;
        }

        /// <summary>
        /// Maps each of the six known names to an id, with the first name getting the empty string.
        /// Any other name is replaced by the localized unknown text and gets id "6". GetNameByID
        /// reverses the mapping; ids outside it, including "6" and null, return the localized
        /// unknown text.
        /// </summary>
        public Powersource(string sqName)
        {
            name = sqName;
            switch (sqName)
            {
                case "TPS 270i":
                    id = "";
                    break;
                case "TPS 320i":
                    id = "1";
                    break;
                case "TPS 400i":
                    id = "2";
                    break;
                case "TPS 400i adv":
                    id = "3";
                    break;
                case "TPS 500i":
                    id = "4";
                    break;
                case "TPS 600i":
                    id = "5";
                    break;
                default:
                    name = AppResources.Unbekannt;
                    id = "6";
                    break;
            }
        }

        internal string GetNameByID()
        {
            switch (id)
            {
                case "":
                    return "TPS 270i";
                case "1":
                    return "TPS 320i";
                case "2":
                    return "TPS 400i";
                case "3":
                    return "TPS 400i adv";
                case "4":
                    return "TPS 500i";
                case "5":
                    return "TPS 600i";
                default:
                    return AppResources.Unbekannt;
            }
        }
    }

    public class Scanparameter
    {
        public string id;
        public bool scanned;

        public Scanparameter()
        {

        }

        public Scanparameter(string id, bool scanned)
        {
            this.id = id;
            this.scanned = scanned;
        }
    }

    public class Seam
    {
        public string seamtype;
        public SeamParameter parameter;

        public Seam()
        {

        }

        public Seam(MigMagModel model)
        {
            // Stores the enum member name so that convertSeam can parse it back.
            seamtype = model.Seamtype.ToString();
            parameter = new SeamParameter(model);
        }
    }

    public class SeamParameter
    {
        public double t;//Materialstärke
        public double a;//Kehla / Nahtdicke
        public double b;//Spaltbreite
        public double alpha;//Öffnungswinkel
        public double h;//nahtüberhöhung
        public double c;//steg
        public double w;//nahtbreite
        public double s;

        public SeamParameter()
        {

        }

        public SeamParameter(MigMagModel model)
        {
            t = model.MaterialThickness;
            a = model.ThroatThickness;
            b = model.Gap;
            alpha = model.Angle;
            h = model.Reinforcement;
            c = model.RootFace;
            w = model.Width;
            s = model.Seamdistance;
        }
    }

    public class WeldingParams
    {
        public double vd; //Drahtvorschub
        public int tp;
        public int crosssection;

        public WeldingParams()
        {

        }

        /// <summary>
        /// Copies wire feed, t0 and cross-section from the bead. convertWeldingParameter passes
        /// them back to the BeadModel constructor in the same order.
        /// </summary>
        public WeldingParams(BeadModel r)
        {
            vd = r.wireFeedSpeed;
            tp = r.t0;
            crosssection = r.beadCrossSection;
        }
    }
}
