/*
 * Result codes backed by uint with fixed values; 1 has no name.
 */
namespace TorroVik.Utils.JobUpload
{
    public enum ReponseCode : uint
    {
        OK = 0,
        ErrorWhileSaveingJobs = 2,
        MachineHasNoOption = 3
    }
}
