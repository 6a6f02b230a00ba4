/*
 * Contracts shared by the TCP and Bluetooth scanners, the factories that rebuild stored
 * connection parameter sets and the local host relay's routers.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Torvavel.MCUConnect
{
    public delegate void MachineScannerEvent(object sender, MachineScannerEventArgs eventArgs);

    internal delegate void RouterFinishedCallback(Router finishedRouter);

    public interface IMachineScanner
    {
        bool IsScanning { get; }

        event MachineScannerEvent FoundConnectionParameterset;

        bool IsCorrectConnectionParametersetType(object obj);

        Task<MachineConnectionParameterset[]> ScanAsync(CancellationToken cancellation);
    }

    public interface IMachineConnectionParametersetFactory
    {
        MachineConnectionParameterset ConnectionParametersetFromJSON(JToken jToken, string machineName, string machineID);
    }
}
