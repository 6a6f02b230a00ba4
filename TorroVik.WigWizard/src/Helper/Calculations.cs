/*
 * Static conversion helpers: one scales u times i by schweißgeschw, by 60/1000 and by wirkungsgrad
 * taken as a percent, and two turn fixed millimetre values into inch fraction labels.
 */
using TorroVik.Utils.Resources;

namespace TorroVik.WigWizard.Helper
{
    public class Calculations
    {
        public static double calcStreckenenergie(double i, double u, double schweißgeschw, 
                                                 double wirkungsgrad)
        {
            // Example: i=100, u=10, schweißgeschw=20, wirkungsgrad=60 gives 1000/20=50, times 60
            // is 3000, divided by 1000 is 3, times 0.6 is 1.8. A schweißgeschw of 0 gives
            // Infinity.
            return u * i / schweißgeschw * 60 / 1000.0 * (wirkungsgrad / 100.0);
        }

        public static string eletrode2inch(double mm)
        {
            // Cases match by exact double equality, so only these literals map; any other value,
            // such as 2.0 here, falls to default and is formatted with the current culture's
            // decimal separator.
            switch (mm)
            {
                case 1.6:
                    return "1/16″";
                case 2.4:
                    return "3/32″";
                case 3.2:
                    return "1/8″";
                case 4.0:
                    return "5/32″";
                case 4.8:
                    return "3/16″";
                case 6.4:
                    return "1/4″";
                default:
                    return mm.ToString() + AppResources.MM;
            }
        }

        public static string zusatz2inch(double mm)
        {
            switch (mm)
            {
                case 1.6:
                    return "1/16″";
                case 2.0:
                    return "5/64″";
                case 2.4:
                    return "3/32″";
                case 3.2:
                    return "1/8″";
                default:
                    return mm.ToString() + AppResources.MM;
            }
        }
    }
}
