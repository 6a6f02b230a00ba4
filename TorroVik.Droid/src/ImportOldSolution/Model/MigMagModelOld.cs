/*
 * Holds a stored weld setup as public fields with getter methods, and MailObject reads it through
 * those getters. Field initializers give defaults for seam geometry (for example, gap 1, opening
 * angle 45, offset 3), one layer, empty wire strings, a hidden T85 value and a new QrMaterial.
 * Every other reference field starts as null, including the bead array, the parameters, the gas
 * and the process.
 */
using System;
using System.Collections.Generic;
using TorroVik.MigMagWizard.Model;
using TorroVik.Utils.Enums;

namespace TorroVik.Droid.ImportOldSolution.Model
{
    public class MigMagModelOld
    {
        public String storageTime;
        public String sqName;
        public int valideSQ;
        public double materialdicke;
        public Enum_Grundmaterial grundmaterial;
        public int currentTmin;
        public int currentTmax;
        public Enum_Nahtform nahtform;
        /// <summary>
        /// These seam-geometry defaults remain whenever the stored data leaves a value unset.
        /// </summary>
        public double nahtdicke = 2;
        public double spalt = 1;
        public double öffnungswinkel = 45;
        public double nahtüberhöhung = 2;
        public double steg = 1;
        public double nahtbreite = 1;
        public double versatz = 3;
        public Durchmesser drahtdurchmesser;
        public int lagen = 1;
        public String gas;
        public String gasProductName;
        /// <summary>
        /// Wire strings default to "" while gas and gasProductName default to null, so callers
        /// check product names for both null and empty.
        /// </summary>
        public string draht_en = "";
        public string draht_aws = "";
        public String drahtProductName = "";
        public String speicherName = "";
        public String prozess;
        public String property;
        public int kennlinienID;
        public string position;
        public bool isT85Visible = false;
        /// <summary>
        /// Stays null until assigned; MailObject loops over it without a null check.
        /// </summary>
        public Raupe[] raupen;
        public List<Parameter> parameters;
        public QrMaterial qrMaterial = new QrMaterial();

        public MigMagModelOld()
        {

        }

        public String getDrahtProductName()
        {
            return drahtProductName;
        }

        /// <summary>
        /// Prefers the gas product name when it is non-null and non-empty; with gasProductName ""
        /// and gas "X" the result is "X".
        /// </summary>
        public String getGasTitle()
        {
            if (getGasProductName() != null && !getGasProductName().Equals(""))
            {
                return getGasProductName();
            }
            else
            {
                return getGas();
            }
        }

        public String getGasProductName()
        {
            return gasProductName;
        }

        public String getSpeicherName()
        {
            return speicherName;
        }

        public List<Parameter> getParameters()
        {
            return parameters;
        }

        public Enum_Nahtform getNahtform()
        {
            return nahtform;
        }

        public double getMaterialdicke()
        {
            return materialdicke;
        }

        public double getNahtdicke()
        {
            return nahtdicke;
        }

        public double getSpalt()
        {
            return spalt;
        }

        public double getÖffnungswinkel()
        {
            return öffnungswinkel;
        }

        public String getGas()
        {
            return gas;
        }

        public String getProzess()
        {
            return prozess;
        }

        public String getProperty()
        {
            return property;
        }

        public int getKennlinienID()
        {
            return kennlinienID;
        }

        public QrMaterial getQrMaterial()
        {
            return qrMaterial;
        }

        public Enum_Grundmaterial getGrundmaterial()
        {
            return grundmaterial;
        }

        public bool getT85Visible()
        {
            return isT85Visible;
        }

        /// <summary>
        /// Maps the five known process names to fixed code strings; any other name, or null, falls
        /// to the default and gives "".
        /// </summary>
        public String getProzessXmlValue()
        {
            switch (prozess)
            {
                case "MIG Standard":
                    return "6.0E34";
                case "MIG Puls":
                    return "5.0E34";
                case "MIG LSC":
                    return "2.1E35";
                case "MIG PMC":
                    return "2.2E35";
                case "MIG CMT":
                    return "1.7E35";
                default:
                    return "";
            }
        }

        public int getLagen()
        {
            return lagen;
        }

        public int getValideSQ()
        {
            return valideSQ;
        }

        public String getSqName()
        {
            return sqName;
        }

        public int getCurrentTmin()
        {
            return currentTmin;
        }

        public int getCurrentTmax()
        {
            return currentTmax;
        }

        public double getNahtüberhöhung()
        {
            return nahtüberhöhung;
        }

        public double getSteg()
        {
            return steg;
        }

        public double getNahtbreite()
        {
            return nahtbreite;
        }

        public double getVersatz()
        {
            return versatz;
        }

        public String getPosition()
        {
            return position;
        }

        public Raupe[] getRaupen()
        {
            return raupen;
        }

        public String getDraht_aws()
        {
            return draht_aws;
        }

        public String getDraht_en()
        {
            return draht_en;
        }

        public Durchmesser getDrahtdurchmesser()
        {
            return drahtdurchmesser;
        }

        public String getStorageTime()
        {
            return storageTime;
        }
    }
}
