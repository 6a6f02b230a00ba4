/*
 * Pairs this device with a machine: the machine shows a QR code with its address and a pairing
 * code (http://<address>/...?code=<code>); the device certificate is sent with that code and the
 * device name to the machine's SpeedNet port.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Plugin.NativeBarcodeScanner;
using SpeedNetTypesCSharp.Devices;
using Xamarin.Forms;

namespace Torvavel.MCUConnect.SpeedNetSupport
{
    /// <summary>
    /// Ok has the same value as Success, so a result compares equal to either name.
    /// </summary>
    public enum RegisterSpeedNetCertificateResult
    {
        Success,
        UserCanceled,
        RegistrationCodeOnClientSendingFailed,
        SerialNumberBelow1000,
        LocationPermissionForDiscoveryMissing,
        NoCertificateForDiscovery,
        ConnectionCodeFromClientNotAcceptedByCP,
        WrongUsernameOrPassword,
        Ok = Success,
        NotSupported
    }

    public static class RegisterSpeedNetCertificate
    {
        /// <summary>
        /// Finds a device over Bluetooth to set it up: NotSupported where the phone has no
        /// Bluetooth, UserCanceled when the search is cancelled, else the first device found.
        /// </summary>
        public static async Task<(RegisterSpeedNetCertificateResult Status, MachineConnectionParameterset MCP)> RegisterBluetoothDevice(
            CancellationToken cancellationToken, Action found, INavigation navigation, bool pairOnly, string deviceName)
        {
            // The scanner comes from DependencyService. A missing registration and a phone without
            // Bluetooth both give NotSupported.
            var scanner = DependencyService.Get<Bluetooth.BTMachineScanner>();
            if (scanner == null || !scanner.IsBluetoothAvailable)
                return (RegisterSpeedNetCertificateResult.NotSupported, null);
            var results = await scanner.ScanAsync(cancellationToken);
            // A cancelled, null or empty scan is reported as UserCanceled, the same as the user
            // backing out.
            if (cancellationToken.IsCancellationRequested || results == null || results.Length == 0)
                return (RegisterSpeedNetCertificateResult.UserCanceled, null);
            // found runs only once a device was found, just before returning.
            found?.Invoke();
            // Only the first scanned parameter set is returned; any others are dropped.
            return (RegisterSpeedNetCertificateResult.Ok, results[0]);
        }

        public static async Task<RegisterSpeedNetCertificateResult> ScanAndRegisterAsync(CancellationToken cancellationToken, Action scanned, INavigation navigation, string deviceName)
        {
            string code = await DependencyService.Get<IQRCodeScanner>().ScanCode(false);
            // An empty or blank scan result, or a cancellation during the scan, counts as the user
            // cancelling. scanned then runs only for a usable code.
            if (string.IsNullOrWhiteSpace(code) || cancellationToken.IsCancellationRequested)
                return RegisterSpeedNetCertificateResult.UserCanceled;
            scanned?.Invoke();

            Uri uri;
            string pairingCode = null;
            try
            {
                uri = new Uri(code.Trim());
                foreach (string part in uri.Query.TrimStart('?').Split('&'))
                    if (part.StartsWith("code="))
                        pairingCode = Uri.UnescapeDataString(part.Substring(5));
            }
            catch (UriFormatException)
            {
                return RegisterSpeedNetCertificateResult.ConnectionCodeFromClientNotAcceptedByCP;
            }
            // The host must be a literal IP address. A host name fails TryParse and is treated
            // like an unaccepted code, as is a URL without code=.
            if (pairingCode == null || !IPAddress.TryParse(uri.Host, out IPAddress address))
                return RegisterSpeedNetCertificateResult.ConnectionCodeFromClientNotAcceptedByCP;

            try
            {
                // Pairs on the default SpeedNet port, whatever port the URL names. The certificate
                // is generated and stored on first use.
                await Steuerungseinheit_MCU.PairAsync(new IPEndPoint(address, MachineConnection.DefaultSpeedNetPort),
                    MobileDeviceCertificate.Certificate.CertificateString, pairingCode, deviceName, cancellationToken);
                return RegisterSpeedNetCertificateResult.Success;
            }
            catch (IOException)
            {
                // An IOException from pairing means the machine turned the code down. A
                // SocketException means the machine could not be reached. Any other exception,
                // such as a cancellation, goes to the caller.
                return RegisterSpeedNetCertificateResult.ConnectionCodeFromClientNotAcceptedByCP;
            }
            catch (SocketException)
            {
                return RegisterSpeedNetCertificateResult.RegistrationCodeOnClientSendingFailed;
            }
        }
    }
}
