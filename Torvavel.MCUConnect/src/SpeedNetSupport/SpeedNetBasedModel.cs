/*
 * Runs commands on a machine over a SpeedNet session opened with the device certificate on the
 * machine's SpeedNet port, and builds the status bar text of a connection.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SpeedNetTypesCSharp.Devices;

namespace Torvavel.MCUConnect.SpeedNetSupport
{
    public class SpeedNetBasedModel
    {
        public delegate Task<T> MCUCommand<T>(Steuerungseinheit_MCU mcu);

        /// <summary>
        /// The endpoint reservation is held for the whole command. The MCU session is disposed
        /// first, then the reservation, whether the command returns or throws.
        /// </summary>
        public static async Task<T> ProzessSpeednetCommand<T>(MachineConnection machineConnection, string certificate, CancellationToken cancellationToken, MCUCommand<T> command)
        {
            using (machineConnection.GetTCPEndPoint(MachineConnection.DefaultSpeedNetPort, out IPEndPoint endPoint))
            {
                // Without a TCP path this throws. RefreshIsPairedAsync turns such an exception
                // into a null IsPaired.
                if (endPoint == null)
                    throw new InvalidOperationException("The machine has no TCP connection.");
                using (var mcu = await Steuerungseinheit_MCU.ConnectAsync(endPoint, certificate, cancellationToken))
                {
                    // Awaiting inside both usings matters: returning the task unawaited would
                    // close the session before the command finished.
                    return await command(mcu);
                }
            }
        }

        /// <summary>
        /// Wraps a command without a result as an MCUCommand&lt;bool&gt; that returns true, so both
        /// overloads share one session path.
        /// </summary>
        public static Task ProzessSpeednetCommand(MachineConnection machineConnection, string certificate, CancellationToken cancellationToken, Func<Steuerungseinheit_MCU, Task> command)
            => ProzessSpeednetCommand(machineConnection, certificate, cancellationToken,
                new MCUCommand<bool>(async mcu => { await command(mcu); return true; }));

        /// <summary>
        /// Uses machineName first, then the connection's Name, then "". When not connected the text
        /// is always "". SpeedNetModel passes null, so it shows the connection's Name.
        /// </summary>
        public static Task<string> StatusBarTextAsync(MachineConnection machineConnection, bool isConnected, string machineName)
            => Task.FromResult(isConnected ? machineName ?? machineConnection?.Name ?? "" : "");
    }
}
