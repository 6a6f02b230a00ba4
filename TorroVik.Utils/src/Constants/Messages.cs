/*
 * Holds message keys as constants, each value equal to its name.
 */
namespace TorroVik.Utils.Constants
{
    public class Messages
    {
        public const string JobManagerJobStored = "JobManagerJobStored";
        public const string JobManagerJumpToJob = "JobManagerJumpToJob";

    }
}
