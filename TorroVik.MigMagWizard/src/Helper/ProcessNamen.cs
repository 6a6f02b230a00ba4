/*
 * Translates in both directions between the string form of a welding-mode value and a process
 * name, using the same five pairs each way. Unknown input in either direction returns an empty
 * string.
 */
using System;

namespace TorroVik.MigMagWizard.Helper
{
    public class ProcessNamen
    {
        public static string Weldingmode2Process(string weldingmode)
        {
            // Replaces a comma decimal separator so that a value formatted under a comma culture,
            // such as "2,1E+35", still matches a case. A null argument throws
            // NullReferenceException here.
            weldingmode = weldingmode.Replace(',', '.');
            switch (weldingmode)
            {
                case "6E+34":
                    return "Standard";

                case "5E+34":
                    return "Puls";

                case "2.1E+35":
                    return "LSC";

                case "2.2E+35":
                    return "PMC";

                case "1.7E+35":
                    return "CMT";

                default:
                    return "";
            }
        }

        public static string Process2Weldingmode(string prozess)
        {
            switch (prozess)
            {
                case "Standard":
                    return "6E+34";

                case "Puls":
                    return "5E+34";

                case "LSC":
                    return "2.1E+35";

                case "PMC":
                    return "2.2E+35";

                case "CMT":
                    return "1.7E+35";

                default:
                    return "";
            }
        }
    }
}
