/*
 * Values for one weld bead. Wire feed starts at 0 and t0 at 25. The three-argument constructor
 * sets feed, t0 and cross section from the same three values MailObject stores in WeldingParams,
 * so the other fields stay 0. The parameterless constructor keeps the 0 and 25 defaults, and
 * MailObject reads only the feed, t0 and cross section.
 */
namespace TorroVik.Droid.ImportOldSolution.Model
{
    public class Raupe
    {
        public int raupenQuerschnitte;
        public double schweißgeschw;
        public double drahtvorschugeschw = 0;
        public int t0 = 25;
        public double currentU;
        public double currentI;

        public Raupe(double vd, int tp, int crosssection)
        {
            drahtvorschugeschw = vd;
            t0 = tp;
            raupenQuerschnitte = crosssection;
        }

        public Raupe()
        {
        }

        public int getRaupenQuerschnitte()
        {
            return raupenQuerschnitte;
        }

        public void setRaupenQuerschnitte(int raupenQuerschnitte)
        {
            this.raupenQuerschnitte = raupenQuerschnitte;
        }

        public double getSchweißgeschw()
        {
            return schweißgeschw;
        }

        public void setSchweißgeschw(double schweißgeschw)
        {
            this.schweißgeschw = schweißgeschw;
        }

        public double getDrahtvorschugeschw()
        {
            return drahtvorschugeschw;
        }

        public void setDrahtvorschugeschw(double drahtvorschugeschw)
        {
            this.drahtvorschugeschw = drahtvorschugeschw;
        }

        public double getCurrentU()
        {
            return currentU;
        }

        public void setCurrentU(double currentU)
        {
            this.currentU = currentU;
        }

        public double getCurrentI()
        {
            return currentI;
        }

        public void setCurrentI(double currentI)
        {
            this.currentI = currentI;
        }

        public int getT0()
        {
            return t0;
        }

        public void setT0(int t0)
        {
            this.t0 = t0;
        }
    }
}
