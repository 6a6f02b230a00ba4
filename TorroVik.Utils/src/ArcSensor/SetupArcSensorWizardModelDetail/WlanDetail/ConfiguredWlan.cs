/*
 * Holds one wireless network entry as an SSID with an optional status text; the one-argument
 * constructor leaves Status null, while the two-argument one sets both.
 */
namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.WlanDetail
{
    public class ConfiguredWlan
    {
        public string SSID { get; set; }
        public string Status { get; set; }

        public ConfiguredWlan(string network)
        {
            SSID = network;
        }

        public ConfiguredWlan(string network, string currentWifiStatus)
        {
            SSID = network;
            Status = currentWifiStatus;
        }
    }
}
