/*
 * Static formulas for weld work: seam cross-section areas for several joint geometries, wire feed
 * from area and travel speed and the reverse, deposition rate from wire feed, diameter and a
 * filler-dependent density, heat input from current, voltage, speed and efficiency, and a lookup
 * of the wire feed value at a power-source current limit. Angles arrive in degrees and are
 * converted to radians before Math.Tan or Math.Cos. An area from one of the seam methods is the
 * input to calcDrahtvorschub and calcSchweißgeschw, which invert each other apart from rounding.
 * No method keeps state.
 */
using System;
using System.Collections.Generic;
using static Torvavel.Synergiclines.Synergiclines.Synergicline;

namespace TorroVik.MigMagWizard.Helper
{
    public class Calculations
    {
        /// <summary>
        /// Uses the full angle for the tangent, where the other bevelled forms use half of it. The
        /// sum has four parts: a rectangle of materialdicke by spalt, a single bevel triangle over
        /// the depth minus steg, the top width times nahtüberhöhung times 0.75, and 0.375 times
        /// spalt squared.
        /// </summary>
        public static double calcNahtflächeHVnaht(double materialdicke, double spalt, double öffnungswinkel, double steg, double nahtüberhöhung)
        {
            double tanAlpha = Math.Tan(öffnungswinkel * (Math.PI / 180));
            return materialdicke * spalt + ((materialdicke - steg) * (materialdicke - steg)) / 2 * tanAlpha + ((materialdicke - steg) * tanAlpha + spalt) * nahtüberhöhung * 0.75 + spalt * spalt * 0.375;
        }

        public static double calcNahtflächeEcknaht(double materialdicke, double spalt, double nahtüberhöhung, double öffnungswinkel)
        {
            double cosAlpha = Math.Cos((öffnungswinkel / 2) * (Math.PI / 180));
            return spalt * materialdicke * cosAlpha + materialdicke * cosAlpha * (materialdicke * cosAlpha) + (2 * materialdicke * cosAlpha + spalt) * nahtüberhöhung * 0.75 + spalt * spalt * 0.375;
        }

        /// <summary>
        /// Worked example: materialdicke 10, spalt 2, angle 60, nahtüberhöhung 2 and steg 2 give
        /// tan 30° ≈ 0.577, so 20 + 64·0.577 (≈ 36.9) + (2·8·0.577 + 2)·2·0.75 (≈ 16.9) + 1.5 ≈
        /// 75.3.
        /// </summary>
        public static double calcNahtflächeVnaht(double materialdicke, double spalt, double öffnungswinkel, double nahtüberhöhung, double steg)
        {
            double tanAlpha = Math.Tan((öffnungswinkel / 2) * (Math.PI / 180));

            return materialdicke * spalt + (materialdicke - steg) * (materialdicke - steg) * tanAlpha + (2 * (materialdicke - steg) * tanAlpha + spalt) * nahtüberhöhung * 0.75 + spalt * spalt * 0.375;
        }

        public static double calcNahtflächeÜberlappnaht(double materialdicke, double spalt, double nahtüberhöhung, double nahtbreite)
        {
            return nahtbreite * (materialdicke + spalt) / 2 + Math.Sqrt(nahtbreite * nahtbreite + (materialdicke + spalt) * (materialdicke + spalt)) * nahtüberhöhung * 0.75 + spalt * spalt;
        }

        public static double calcNahtflächeInaht(double materialdicke, double spalt, double nahtüberhöhung, double nahtbreite)
        {
            return spalt * materialdicke + nahtbreite * nahtüberhöhung * 0.75 + (spalt + 2) * (spalt + 2);
        }

        public static double calcNahtflächeKehlnaht(double nahtdicke, double nahtüberhöhung, double spalt, double öffnungswinkel)
        {
            double tanAlpha = Math.Tan((öffnungswinkel / 2) * (Math.PI / 180));
            return nahtdicke * nahtdicke * tanAlpha + nahtüberhöhung * 1.5 * nahtdicke * tanAlpha + spalt * spalt;
        }

        public static double calcNahtflächeStirnflankennaht(double materialdicke, double nahtüberhöhung, double spalt)
        {
            return (2 * materialdicke + spalt) * nahtüberhöhung * 0.75 + spalt * spalt;
        }

        /// <summary>
        /// Unlike the other area methods, this one takes no gap or angle and weights the
        /// reinforcement by two thirds instead of 0.75.
        /// </summary>
        public static double calcNahtflächeAuftragung(double nahtdicke, double nahtüberhöhung, double versatz)
        {
            return nahtdicke * versatz + nahtüberhöhung * versatz * 0.66666666666666666666666666666667;
        }

        /// <summary>
        /// Divides the area swept per unit time (area times schweißgeschw/100) by the wire
        /// cross-section πd²/4 and rounds to one decimal. For example, area 10, speed 50 and
        /// diameter 1.2 give 20 / 4.52 ≈ 4.4. A zero diameter yields infinity or NaN rather than an
        /// exception.
        /// </summary>
        public static double calcDrahtvorschub(double nahtfläche, double schweißgeschw, double zusatzDurchmesser)
        {
            return Math.Round((4 * nahtfläche * (schweißgeschw / 100)) / (zusatzDurchmesser * zusatzDurchmesser * Math.PI) , 1);
        }

        /// <summary>
        /// Reverses calcDrahtvorschub but rounds to a whole number, using Math.Round's default
        /// round-half-to-even rule. Area 10, feed 4.4 and diameter 1.2 give 1990.5 / 40 ≈ 49.8,
        /// which becomes 50.
        /// </summary>
        public static double calcSchweißgeschw(double nahtfläche, double drahtvoschub, double zusatzDurchmesser)
        {
            return Math.Round((zusatzDurchmesser * zusatzDurchmesser * Math.PI * drahtvoschub * 100) / (4 * nahtfläche));
        }

        public static double calcAbschmelzleistung(double drahtvorschub, double zusatzDurchmesser, string fillerFileName, string fillerTypeId)
        {
            // The density keeps this default when either argument is null, when the file name is
            // unmatched, or when a matched name comes with a type id other than the two strings
            // checked.
            double dichte = 7.86; // kg/dm³
            if (fillerFileName != null && fillerTypeId != null)
                switch (fillerFileName)
                {
                    case "al":
                        dichte = 2.7; break;
                    case "crni":
                        if (fillerTypeId == "Fuelldraht") dichte = 6.4;
                        else if (fillerTypeId == "Massivdraht") dichte = 8;
                        break;
                    case "cu":
                        dichte = 8.5; break;
                    case "ni":
                        dichte = 8.3; break;
                    case "steel":
                        if (fillerTypeId == "Fuelldraht") dichte = 7.07;
                        else if (fillerTypeId == "Massivdraht") dichte = 7.86;
                        break;
                    case "verschleissschutz":
                        if (fillerTypeId == "Fuelldraht") dichte = 6.7;
                        else if (fillerTypeId == "Massivdraht") dichte = 8.1;
                        break;
                    default:
                        break;
                }
            // Multiplies the wire cross-section by the feed scaled by 60/1000 and by the density.
            // Diameter 1.2 and feed 10 give 1.131 · 0.6 · 7.86 ≈ 5.33.
            return (zusatzDurchmesser * zusatzDurchmesser * Math.PI) / 4 * ((drahtvorschub * 60) / 1000) * dichte;
        }

        public static double calcStreckenenergie(double i, double u, double schweißgeschw, double wirkungsgrad)
        {
            // Voltage times current over speed, scaled by 60/1000 and by wirkungsgrad read as a
            // percentage. Current 200, voltage 20, speed 40 and efficiency 80 give 100 · 0.06 ·
            // 0.8 = 4.8.
            return (u * i) / schweißgeschw * 60 / 1000 * (wirkungsgrad / 100);
        }

        /// <summary>
        /// Maps the power-source name to a current limit; two names share the 400 limit, and any
        /// unlisted name falls back to 600.
        /// </summary>
        internal static double calcVdMax(string sqName, List<float> strom, parTable vD)
        {
            switch (sqName)
            {
                case "TPS 270i":
                    return vdMax(270, strom, vD);
                case "TPS 320i":
                    return vdMax(320, strom, vD);
                case "TPS 400i":
                case "TPS 400i adv":
                    return vdMax(400, strom, vD);
                case "TPS 500i":
                    return vdMax(500, strom, vD);
                case "TPS 600i":
                    return vdMax(600, strom, vD);
                default:
                    return vdMax(600, strom, vD);
            }
        }

        /// <summary>
        /// Expects iParameter in ascending order and parallel to vD.values. Despite their names,
        /// upperIndex ends as the last entry below maxStrom and lowerIndex as the first entry above
        /// it, where the scan stops. An exact match returns its value directly. A first entry
        /// already above the limit returns the first value, and a limit beyond every entry returns
        /// the last value. Otherwise the two neighbours are interpolated.
        /// </summary>
        private static double vdMax(double maxStrom, List<float> iParameter, parTable vD)
        {
            int upperIndex = -1, lowerIndex = -1;
            bool kennung = false;

            for (int i = 0; i < iParameter.Count; i++)
            {
                if (maxStrom == iParameter[i])
                {
                    return vD.values[i];
                }
                if (iParameter[i] < maxStrom)
                {
                    upperIndex = i;
                }
                if (iParameter[i] > maxStrom)
                {
                    lowerIndex = i;
                    break;
                }
            }

            if (lowerIndex == 0)
            {
                return vD.values[0];
            }

            // Example: currents 300, 350 and 420 with limit 400 leave the indices at 1 and 2, so x
            // = 50/70 ≈ 0.714. Values 12 and 15 then give 12 + 3·0.714 ≈ 14.1.
            if (!kennung && upperIndex >= 0 && lowerIndex > 0)
            {
                double Differenz = iParameter[lowerIndex] - iParameter[upperIndex];
                double x = (maxStrom - iParameter[upperIndex]) / Differenz;

                return getInterpolatedValue(vD, upperIndex, lowerIndex, x);
            }

            return vD.values[iParameter.Count - 1];
        }

        /// <summary>
        /// Linear interpolation from lowerIndex toward higherIndex by fraction x (0 at lowerIndex,
        /// 1 at higherIndex), rounded to one decimal.
        /// </summary>
        private static double getInterpolatedValue(parTable p, int lowerIndex, int higherIndex, double x)
        {
            return Math.Round((p.values[higherIndex] - p.values[lowerIndex]) * x + p.values[lowerIndex], 1);
        }
    }
}
