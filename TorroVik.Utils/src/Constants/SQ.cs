/*
 * Holds display labels as constants, one per identifier; the identifiers drop the label's space
 * and suffix letters, as TPS400adv does for TPS 400i adv.
 */
namespace TorroVik.Utils.Constants
{
    public class SQ
    {
        public const string MW190 = "MW 190";
        public const string MW230 = "MW 230i";
        public const string TT230 = "TT 230i";
        public const string TPS270 = "TPS 270i";
        public const string TPS320 = "TPS 320i";
        public const string TPS400 = "TPS 400i";
        public const string TPS400adv = "TPS 400i adv";
        public const string TPS500 = "TPS 500i";
        public const string TPS600 = "TPS 600i";
    }
}
