// Stand-in for the SpeedNet library's ArcSensor control unit (see Steuerungseinheit_MCU.cs): each
// call is one request "<command> <base64 of its arguments joined by newlines>"; the answer is text.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SpeedNetTypesCSharp.Devices
{
    public class Steuerungseinheit_SCU : SpeedNetConnection
    {
        private Steuerungseinheit_SCU(TcpClient client) : base(client)
        {
        }

        /// <summary>Connects and presents the device certificate, as the MCU does.</summary>
        public static Task<Steuerungseinheit_SCU> ConnectAsync(IPEndPoint endPoint, string certificate, CancellationToken cancellationToken)
            => OpenAsync(endPoint, certificate, client => new Steuerungseinheit_SCU(client), cancellationToken);

        private async Task<string> TextAsync(string command, CancellationToken cancellationToken, params object[] arguments)
        {
            string argument = string.Join("\n", arguments.Select(a => a is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(a, CultureInfo.InvariantCulture)));
            return Encoding.UTF8.GetString(await RequestAsync(command, arguments.Length == 0 ? null : Encoding.UTF8.GetBytes(argument), cancellationToken));
        }

        public Task<string> getIPSettings_AsTextAsync(uint port, int timeout, CancellationToken cancellationToken) => TextAsync("getIPSettings", cancellationToken, port);
        public Task setIPSettingsAsync(uint port, byte[] settings, int timeout, CancellationToken cancellationToken) => TextAsync("setIPSettings", cancellationToken, port, settings);
        public Task<string> getIPInterfaces_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("getIPInterfaces", cancellationToken);
        public Task<string> getLocationData_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("getLocationData", cancellationToken);
        public Task setLocationDataAsync(byte[] data, int timeout, CancellationToken cancellationToken) => TextAsync("setLocationData", cancellationToken, data);
        /// <summary>"Success &lt;r&gt;f" or an error text.</summary>
        public Task<string> get_set_rAsync(CancellationToken cancellationToken) => TextAsync("get_set_r", cancellationToken);
        /// <summary>The resistance comes as the bytes of a float; it travels as its text.</summary>
        public Task setResistanceAsync(byte[] resistance, int timeout, CancellationToken cancellationToken) => TextAsync("setResistance", cancellationToken, BitConverter.ToSingle(resistance, 0));
        public Task<string> getTimeSettings_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("getTimeSettings", cancellationToken);
        public Task<string> timezones_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("timezones", cancellationToken);
        public Task setTimeSettingsAsync(byte[] settings, int timeout, CancellationToken cancellationToken) => TextAsync("setTimeSettings", cancellationToken, settings);
        public async Task<float?> get_wirediameterAsync(int timeout, CancellationToken cancellationToken) => float.Parse(await TextAsync("get_wirediameter", cancellationToken), CultureInfo.InvariantCulture);
        public Task<string> wiretype_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("wiretype", cancellationToken);
        public Task set_wirediameterAsync(float diameter, CancellationToken cancellationToken) => TextAsync("set_wirediameter", cancellationToken, diameter);
        public Task setWiretypeAsync(byte[] wireType, CancellationToken cancellationToken) => TextAsync("setWiretype", cancellationToken, wireType);
        public async Task<int> isWiFiEnabledAsync(int timeout, CancellationToken cancellationToken) => int.Parse(await TextAsync("isWiFiEnabled", cancellationToken));
        public Task setWiFiEnabledAsync(int enabled, CancellationToken cancellationToken) => TextAsync("setWiFiEnabled", cancellationToken, enabled);
        public Task<string> getWiFiCountryCodes_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("getWiFiCountryCodes", cancellationToken);
        public Task<string> getWiFiCountryCode_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("getWiFiCountryCode", cancellationToken);
        public Task setWiFiCountryCodeAsync(byte[] countryCode, CancellationToken cancellationToken) => TextAsync("setWiFiCountryCode", cancellationToken, countryCode);
        public Task<string> getCurrentWiFiStatus_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("getCurrentWiFiStatus", cancellationToken);
        public Task startWiFiScanAsync(int timeout, CancellationToken cancellationToken) => TextAsync("startWiFiScan", cancellationToken);
        public Task<string> getScanResults_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("getScanResults", cancellationToken);
        public Task<string> getConfiguredWifiNetworks_AsTextAsync(int timeout, CancellationToken cancellationToken) => TextAsync("getConfiguredWifiNetworks", cancellationToken);
        public Task<string> getWiFiSettings_AsTextAsync(byte[] ssid, int timeout, CancellationToken cancellationToken) => TextAsync("getWiFiSettings", cancellationToken, ssid);
        /// <summary>0 when stored; 1024 when the password is wrong.</summary>
        public async Task<uint> setWiFiSettingsAsync(byte[] ssid, byte[] settings, int timeout, CancellationToken cancellationToken) => uint.Parse(await TextAsync("setWiFiSettings", cancellationToken, ssid, settings));
        public async Task<uint> deleteSSIDAsync(byte[] ssid, CancellationToken cancellationToken) => uint.Parse(await TextAsync("deleteSSID", cancellationToken, ssid));
    }
}
