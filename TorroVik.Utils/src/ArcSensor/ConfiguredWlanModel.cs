/*
 * Keeps an observable list of the Wi-Fi networks stored on a connected device and lets the UI
 * refresh it or delete one entry. Load asks the device for its current Wi-Fi status and its
 * configured networks as XML, then rebuilds the list, tagging the network whose SSID matches the
 * current one with its status. A connection change that leaves the model connected triggers Load,
 * and a disconnect empties the list. The delete command asks the user to confirm, sends the SSID
 * as UTF-8 bytes, waits, reloads and sets isSomethinChanged. IsActivityIndicatorActiv and
 * IsInfoVisible drive a busy indicator and an empty-list message.
 */
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using System.Xml;
using System.Threading;
using System.Xml.Linq;
using System.Threading.Tasks;
using TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.WlanDetail;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;

namespace TorroVik.Utils.ArcSensor
{
    class ConfiguredWlanModel : SpeedNetModel
    {
        public ObservableCollection<ConfiguredWlan> ConfiguredWlanList => configuredWlanList;
        private readonly ObservableCollection<ConfiguredWlan> configuredWlanList = new ObservableCollection<ConfiguredWlan>();
        /// <summary>
        /// This is set only after a successful delete and is never reset here, so once true it
        /// stays true for the life of the model.
        /// </summary>
        public bool isSomethinChanged = false;
        INavigation Navigation;
        public ConfiguredWlanModel(MachineConnection machineConnection, INavigation navigation)
        {
            MachineConnection = machineConnection;
            Navigation = navigation;
            IsArcSensor = true;
            ShouldAutoconnect = true;
        }

        protected override async Task OnConnectionStateChangedAsync()
        {
            if (IsConnected)
            {
                try
                {
                    // Load failures are swallowed here so the base handler at the end still runs.
                    await Load(CancellationToken.None);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                ConfiguredWlanList.Clear();
            }

            await base.OnConnectionStateChangedAsync();
        }

        public async Task Load(CancellationToken cancellationToken)
        {
            try
            {
                // When not connected, Load does nothing, so the list and both flags keep their
                // previous values.
                if (IsConnected)
                {
                    IsInfoVisible = false;
                    IsActivityIndicatorActiv = true;

                    //get current SSID + ASC Status
                    var currentWifiXml = await this.SCU.getCurrentWiFiStatus_AsTextAsync(10000, cancellationToken);
                    var currentXmlStatus = new XmlDocument();
                    // A null resolver keeps the parser from fetching external resources referenced
                    // by the device's XML.
                    currentXmlStatus.XmlResolver = null;
                    currentXmlStatus.LoadXml(currentWifiXml);
                    // A missing node gives an empty string instead of throwing.
                    var currentWifi = currentXmlStatus.SelectSingleNode("wifistatus/ssid")?.InnerText ?? "";
                    var currentWifiStatus = currentXmlStatus.SelectSingleNode("wifistatus/status")?.InnerText ?? "";

                    //get configured SSIDs
                    var xmlStringSsid = await this.SCU.getConfiguredWifiNetworks_AsTextAsync(10000, cancellationToken);

                    // Distinct drops repeated SSIDs, so two network elements both with ssid "Lab"
                    // become one entry. A network element with no ssid attribute makes Value
                    // throw, and the catch below then takes over.
                    List<String> ssid = XDocument.Parse(xmlStringSsid).Descendants("network")
                                                 .Select(element => element.Attribute("ssid").Value)
                                                 .Distinct()
                                                 .ToList();

                    // The list is cleared only after both requests have succeeded; any earlier
                    // failure reaches the catch, which clears it as well.
                    ConfiguredWlanList.Clear();
                    foreach (var nextElement in ssid)
                    {
                        // Only the entry equal to the current SSID gets the status text; all
                        // others use the single-argument constructor.
                        if(nextElement == currentWifi)
                        ConfiguredWlanList.Add(new ConfiguredWlan(nextElement, currentWifiStatus));
                        else
                        ConfiguredWlanList.Add(new ConfiguredWlan(nextElement));
                    }

                    IsActivityIndicatorActiv = false;
                    // The info message was hidden at the start, so it reappears only when the
                    // device reports no networks.
                    if (configuredWlanList.Count == 0)
                    {
                        IsInfoVisible = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, whether a timeout, malformed XML or a missing attribute, ends in an
                // empty list, no busy indicator and the info message shown.
                ConfiguredWlanList.Clear();
                IsActivityIndicatorActiv = false;
                IsInfoVisible = true;
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Each read of the property builds a new Command, and each run performs a full
                // Load without cancellation.
                return new Command(async () =>
                {
                    await Load(CancellationToken.None);
                });
            }
        }

        bool isActivityIndicatorActiv = false;
        public bool IsActivityIndicatorActiv
        {
            get { return isActivityIndicatorActiv; }
            private set
            {
                // PropertyChanged is raised only on an actual change, so repeated assignments
                // don't refresh bindings.
                if (value != isActivityIndicatorActiv)
                {
                    isActivityIndicatorActiv = value;
                    FirePropertyChanged(nameof(IsActivityIndicatorActiv));
                }
            }
        }

        /// <summary>
        /// This starts true, so the info message shows until a load finds at least one network.
        /// </summary>
        bool isInfoVisible = true;

        public bool IsInfoVisible
        {
            get { return isInfoVisible; }
            private set
            {
                if (value != isInfoVisible)
                {
                    isInfoVisible = value;
                    FirePropertyChanged(nameof(IsInfoVisible));
                }
            }
        }

        public Command DeleteCommand
        {
            get
            {
                return new Command(async (p) =>
                {
                    if (p is ConfiguredWlan wlan)
                    {
                        var answer = await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.Information,
                                string.Format(AppResources.ArcSenseSetupAskDeleteSSID, wlan.SSID), AppResources.Ok, AppResources.Cancel);
                        // The busy indicator is turned on even when the user declines; the final
                        // assignment at the end of the handler clears it on every path.
                        IsActivityIndicatorActiv = true;
                        try
                        {
                            if (answer)
                            {
                                byte[] s = Encoding.UTF8.GetBytes(wlan.SSID); 
                                var result = await this.SCU.deleteSSIDAsync(s, CancellationToken.None);


                                // A result of 0 is treated as a failed delete, and any other value
                                // as success.
                                if (result == 0)
                                {
                                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupCantDeleteSSID, AppResources.Ok);
                                }
                                else
                                {
                                    // After the device accepts the delete, the list is read again
                                    // only after a fixed 4000 ms pause.
                                    await Task.Delay(4000);
                                    await Load(CancellationToken.None);

                                    isSomethinChanged = true;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Clearing the indicator before the error dialog keeps it from
                            // spinning behind the dialog; the later assignment repeats it
                            // harmlessly.
                            IsActivityIndicatorActiv = false;
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupCantDeleteSSID, AppResources.Ok);
                        }
                        IsActivityIndicatorActiv = false;
                    }
                });
            }
        }
    }
}
