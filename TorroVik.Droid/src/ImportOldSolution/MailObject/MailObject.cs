/*
 * Copies a MigMagModelOld into a tree of plain objects with public fields (MailObject holding
 * Metal, two Scanparameter, Seam with SeamParameter, and a WeldingParams list). All the work
 * happens in the MailObject model constructor, which builds each child from the model's getters.
 * Every class also has a parameterless constructor and get/set pairs that mirror its fields. Wire
 * and gas ids are looked up by product name in the QR component lists when a product name is set;
 * otherwise the plain designation is used.
 */
using System;
using System.Collections.Generic;
using TorroVik.Droid.ImportOldSolution.Model;
using TorroVik.MigMagWizard.Helper;
using TorroVik.MigMagWizard.Model;
using TorroVik.MigMagWizard.Model.Mail;

namespace TorroVik.Droid.ImportOldSolution.MailObject
{
    public class MailObject
    {
        public String wizardtype;
        public String curveid;
        public String workingposition;
        public Powersource powersource;
        public Metal metal;
        public Scanparameter wire;
        public Scanparameter gas;
        public Seam seam;
        /// <summary>
        /// Starts as an empty list, so the constructor only appends and a parameterless instance
        /// never holds null here.
        /// </summary>
        public List<WeldingParams> weldingparams = new List<WeldingParams>();

        public MailObject()
        {
        }

        public MailObject(MigMagModelOld iSpeicher, String wizardtype = "mag")
        {
            this.wizardtype = wizardtype;
            // Concatenation with an empty string turns the int id into text; 42 becomes "42".
            curveid = iSpeicher.getKennlinienID() + "";
            workingposition = iSpeicher.getPosition();
            powersource = new Powersource(iSpeicher.getSqName(), iSpeicher.getValideSQ() + "");
            // A base material that is not the scan placeholder stores its enum name with scanned
            // false; the placeholder stores the scanned QR material key with scanned true.
            if (iSpeicher.getGrundmaterial() != Utils.Enums.Enum_Grundmaterial.matToScan)
            {              
                metal = new Metal(iSpeicher.getGrundmaterial().ToString(), false, iSpeicher.getCurrentTmin(), iSpeicher.getCurrentTmax());
            }
            else
            {
                var qrMaterial = iSpeicher.getQrMaterial();
                metal = new Metal(qrMaterial.getKey(), true, iSpeicher.getCurrentTmin(), iSpeicher.getCurrentTmax());
            }

            // A non-empty product name is used for a key lookup with scanned true; the lookup
            // returns "" when nothing matches, so the id can be empty while scanned is still true.
            if (iSpeicher.getDrahtProductName() != null && !iSpeicher.getDrahtProductName().Equals(""))
            {
                wire = new Scanparameter(getKeyFiller(iSpeicher.getDrahtProductName()), true);
            }
            else
            {
                wire = new Scanparameter(iSpeicher.getDraht_en(), false);
            }

            if(iSpeicher.getGasProductName() != null && !iSpeicher.getGasProductName().Equals(""))
            {
                gas = new Scanparameter(getKeyGas(iSpeicher.getGasProductName()), true);
            } else
            {
                gas = new Scanparameter(iSpeicher.getGas(), false);
            }


            seam = new Seam(iSpeicher.getNahtform().ToString(), iSpeicher);

            // Adds one WeldingParams per bead, in order; a null bead array throws here, because
            // raupen has no default value.
            foreach (var raupe in iSpeicher.getRaupen())
            {
                weldingparams.Add(new WeldingParams(raupe.getDrahtvorschugeschw(), raupe.getT0(), raupe.getRaupenQuerschnitte()));
            }
        }

        /// <summary>
        /// Linear search of the QR gas list for the first entry whose product name matches exactly.
        /// </summary>
        private string getKeyGas(String gasProductName)
        {
            foreach (var gas in Components.GetQRGas("Gas"))
            {
                if (gas.pname == gasProductName)
                {
                    return gas.key;
                }
            }
            return "";
        }

        /// <summary>
        /// Same search over the filler-material list; it returns "" when no product name matches.
        /// </summary>
        private string getKeyFiller(string filler_ProductName)
        {
            foreach (var filler in Components.GetQRFillerMaterials("Zusatzmaterial"))
            {
                if (filler.pname == filler_ProductName)
                {
                    return filler.key;
                }
            }
            return "";
        }
    }
    /// <summary>
    /// Base material id, whether it came from a scan, and the current tmin and tmax values copied
    /// from the model.
    /// </summary>
    public class Metal
    {
        public String id;
        public bool scanned;
        public int tmin;
        public int tmax;

        public Metal(String name, bool isScanned, int currentTmin, int currentTmax)
        {
            id = name;
            scanned = isScanned;
            tmin = currentTmin;
            tmax = currentTmax;
        }

        public Metal()
        {
        }

        public string getId()
        {
            return id;
        }

        public void setId(string id)
        {
            this.id = id;
        }

        public bool getScanned()
        {
            return scanned;
        }

        public void setScanned(bool scanned)
        {
            this.scanned = scanned;
        }

        public int getTmin()
        {
            return tmin;
        }

        public void setTmin(int tmin)
        {
            this.tmin = tmin;
        }

        public int getTmax()
        {
            return tmax;
        }

        public void setTmax(int tmax)
        {
            this.tmax = tmax;
        }
    }

    /// <summary>
    /// An id paired with a flag saying whether it came from a QR scan rather than a plain
    /// designation.
    /// </summary>
    public class Scanparameter
    {
        public String id;
        public bool scanned;

        public Scanparameter(String id, bool scanned)
        {
            this.id = id;
            this.scanned = scanned;
        }

        public Scanparameter()
        {   
        }

        public string getId()
        {
            return id;
        }

        public void setId(string id)
        {
            this.id = id;
        }

        public bool getScanned()
        {
            return scanned;
        }

        public void setScanned(bool scanned)
        {
            this.scanned = scanned;
        }
    }

    /// <summary>
    /// Seam type text from the model's seam-shape enum plus its geometry values.
    /// </summary>
    public class Seam
    {
        public String seamtype;
        public SeamParameter parameter;

        public Seam()
        {

        }
        public Seam(String s, MigMagModelOld iSpeicher)
        {
            seamtype = s;
            parameter = new SeamParameter(iSpeicher);
        }

        public string getSeamtype()
        {
            return seamtype;
        }

        public void setSeamtype(string seamtype)
        {
            this.seamtype = seamtype;
        }

        public SeamParameter getParameter()
        {
            return parameter;
        }

        public void setParameter(SeamParameter parameter)
        {
            this.parameter = parameter;
        }
    }

    /// <summary>
    /// The constructor copies eight geometry values from the model; fields the model never set keep
    /// its defaults, such as an alpha of 45.
    /// </summary>
    public class SeamParameter
    {

        public double t;
        public double a;
        public double b;
        public Double alpha;
        public Double h;
        public Double c;
        public Double w;
        public Double s;
        public SeamParameter(MigMagModelOld iSpeicher)
        {
            t = iSpeicher.getMaterialdicke();
            a = iSpeicher.getNahtdicke();
            b = iSpeicher.getSpalt();
            alpha = iSpeicher.getÖffnungswinkel();
            h = iSpeicher.getNahtüberhöhung();
            c = iSpeicher.getSteg();
            w = iSpeicher.getNahtbreite();
            s = iSpeicher.getVersatz();
        }

        public double getT()
        {
            return t;
        }

        public void setT(double t)
        {
            this.t = t;
        }

        public double getA()
        {
            return a;
        }

        public void setA(double a)
        {
            this.a = a;
        }

        public double getB()
        {
            return b;
        }

        public void setB(double b)
        {
            this.b = b;
        }

        public double getAlpha()
        {
            return alpha;
        }

        public void setAlpha(double alpha)
        {
            this.alpha = alpha;
        }

        public double getH()
        {
            return h;
        }

        public void setH(double h)
        {
            this.h = h;
        }

        public double getC()
        {
            return c;
        }

        public void setC(double c)
        {
            this.c = c;
        }

        public double getW()
        {
            return w;
        }

        public void setW(double w)
        {
            this.w = w;
        }

        public double getS()
        {
            return s;
        }

        public void setS(double s)
        {
            this.s = s;
        }
    }

    /// <summary>
    /// Wire feed value, t0 and bead cross section, taken from the same three Raupe values that
    /// Raupe's three-argument constructor accepts.
    /// </summary>
    public class WeldingParams
    {
        public double vd;
        public int tp;
        public int crosssection;
        public WeldingParams()
        {
        }

        public WeldingParams(double drahtvorschugeschw, int t0, int raupenQuerschnitte)
        {
            vd = drahtvorschugeschw;
            tp = t0;
            crosssection = raupenQuerschnitte;
        }

        public double getVd()
        {
            return vd;
        }

        public void setVd(double vd)
        {
            this.vd = vd;
        }

        public int getTp()
        {
            return tp;
        }

        public void setTp(int tp)
        {
            this.tp = tp;
        }

        public int getCrosssection()
        {
            return crosssection;
        }

        public void setCrosssection(int crosssection)
        {
            this.crosssection = crosssection;
        }
    }
}
