/*
 * The members of MachineConnection that the job upload, pairing and ArcSensor screens call: the
 * cached device version with its version checks, the credentials without a context, the services
 * in order of speed, and the SpeedNet session that runs commands with the device certificate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Torvavel.MCUConnect.SpeedNetSupport;

namespace Torvavel.MCUConnect
{
    public partial class MachineConnection
    {
        /// <summary>The last version.xml read by RefreshDeviceVersionAsync, or null.</summary>
        public XmlDocument DeviceVersion { get; private set; }

        /// <summary>True or false after the machine answered RefreshIsPairedAsync; null before or when it could not be reached.</summary>
        public bool? IsPaired { get; private set; }

        public async Task<XmlDocument> RefreshDeviceVersionAsync(CancellationToken cancellationToken, bool useCached)
        {
            if (!useCached || DeviceVersion == null)
                DeviceVersion = await LoadDeviceVersionAsync(cancellationToken);
            return DeviceVersion;
        }

        /// <summary>Null while no device version is loaded.</summary>
        public bool? CheckImageVersion(int minMajor, int minMinor, int minBuild)
            => DeviceVersion == null ? (bool?)null : CheckImageVersion(DeviceVersion, minMajor, minMinor, minBuild);

        /// <summary>Null while no device version is loaded.</summary>
        public bool? CheckPlatfomVersion(int minMajor, int minMinor, int minBuild)
            => DeviceVersion == null ? (bool?)null : CheckPlatfomVersion(DeviceVersion, minMajor, minMinor, minBuild);

        /// <summary>Remember is true when a username is stored.</summary>
        public static (string username, string password, bool remember) MachineCredentials()
        {
            (string username, string password) = MachineCredentials(null);
            return (username, password, username != null);
        }

        public static void StoreMachineCredentials(string username, string password, bool remember)
            => StoreMachineCredentials(remember ? username : null, password, null);

        /// <summary>Direct TCP before the Bluetooth relay.</summary>
        public IEnumerable<MachineServices> ServicesBySpeed
            => new[] { MachineServices.TCPdirect, MachineServices.TCPoverBT }.Where(s => (Services & s) != 0);

        public IDisposable GetTCPEndPoint(int port, out IPEndPoint endPoint, MachineServices service, CancellationToken cancellationToken)
            => GetTCPEndPoint(port, out endPoint);

        public async Task<bool?> RefreshIsPairedAsync(CancellationToken cancellationToken)
        {
            try
            {
                await ProzessSpeednetCommand(SpeedNetSupport.MobileDeviceCertificate.Certificate.CertificateString, cancellationToken,
                    new SpeedNetBasedModel.MCUCommand<bool>(mcu => Task.FromResult(true)));
                IsPaired = true;
            }
            catch (IOException)
            {
                IsPaired = false;
            }
            catch (Exception)
            {
                IsPaired = null;
            }
            return IsPaired;
        }

        /// <summary>The machine of that ID from the last scan with the parameter set added, or a new one.</summary>
        public static MachineConnection GetConnection(string machineID, string machineName, MachineConnectionParameterset connectionParameterset)
        {
            MachineConnection connection;
            lock (updateMachinesListAsyncIsRunningLock)
                connection = lastScannedMachineCache.FirstOrDefault(m => m.ID == machineID) ?? new MachineConnection(machineName, machineID);
            connection.AddConnectionParameterset(connectionParameterset);
            return connection;
        }

        public Task<T> ProzessSpeednetCommand<T>(string certificate, CancellationToken cancellationToken, SpeedNetBasedModel.MCUCommand<T> command)
            => SpeedNetBasedModel.ProzessSpeednetCommand(this, certificate, cancellationToken, command);
    }
}
