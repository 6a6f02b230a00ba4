/*
 * The job types written into an uploaded job; the numbers are those of MachineJobtypes'
 * MigJobType1 and TigJobType5.
 */
namespace TorroVik.Utils.JobUpload.Model
{
    public enum MachinecharJobtypes
    {
        MigTransfer1 = 1,
        TigMachine5 = 5
    }
}
