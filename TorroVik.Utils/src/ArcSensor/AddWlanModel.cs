/*
 * A view model that adds a WLAN network to a device reached through a MachineConnection. When the
 * connection comes up, Load starts a Wi-Fi scan, polls for results, drops networks the device
 * already has configured and publishes the rest as NetworkList. Save checks the user's choices
 * and, when DHCP is off, the static IPv4 fields, then sends one XML wifisettings document through
 * SCU and reports the result as a bool. ModifyValues takes a snapshot of the DHCP flag and the
 * address fields before a programmatic change, raises notifications only for fields that differ,
 * and then clears DidChangeValues. User edits through the property setters set DidChangeValues.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Text;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using TorroVik.Utils.Resources;
using TorroVik.Utils.CustomViews.Popup;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using System.Threading;

namespace TorroVik.Utils.ArcSensor
{
    #region AddWlanModel
    public class AddWlanModel : SpeedNetModel
    {
        /// <summary>
        /// Backs DidChangeValues. Setters of the network, password, DHCP and address properties set
        /// it to true, and ProcessChanges sets it back to false.
        /// </summary>
        private bool didChangeLocValues;
        private bool isActivityIndicatorActiv;
        /// <summary>
        /// Starts empty and is replaced as a whole by Load, never edited in place.
        /// </summary>
        private List<string> networkList = new List<string>();
        private string selectedNetwork;
        private string password = "";
        /// <summary>
        /// Defaults to true, so Save sends DHCP settings unless the user switches DHCP off.
        /// </summary>
        private bool dhcp = true;
        /// <summary>
        /// Follows !dhcp only once the DHCP setter runs, so at construction it is false while dhcp
        /// is true.
        /// </summary>
        private bool dhcpoff;
        /// <summary>
        /// Address fields start as empty strings. Their setters reject null, so comparisons and
        /// validation work on strings.
        /// </summary>
        private string ip = "";
        private string subnetMask = "";
        private string standardgateway = "";
        private string dns1 = "";
        private string dns2 = "";
        private string macAdr = "";

        /// <summary>
        /// Stores the connection and sets the base-class flags IsArcSensor and ShouldAutoconnect.
        /// </summary>
        public AddWlanModel(MachineConnection machineConnection)
        {
            this.MachineConnection = machineConnection;
            IsArcSensor = true;
            ShouldAutoconnect = true;
        }

        /// <summary>
        /// On connect, runs Load. Any exception only clears the busy indicator, so a failed scan
        /// keeps the previous NetworkList. On disconnect, clears the address fields. The base
        /// handler runs last in both cases.
        /// </summary>
        protected override async Task OnConnectionStateChangedAsync()
        {
            if (IsConnected)
            {
                try
                {
                    await Load(CancellationToken.None);
                }
                catch (Exception)
                {
                    IsActivityIndicatorActiv = false;
                }
            }
            else
            {
                // This lambda has no async body, so the synchronous ModifyValues overload runs.
                // DidChangeValues ends up false even though each setter set it to true.
                ModifyValues(() =>
                {
                    // Each setter runs in turn. MacAdr is not in the snapshot, so its notification
                    // comes only from its own setter.
                    IP = SubnetMask = Standardgateway = DNS1 = DNS2 = MacAdr = "";
                });
            }
            await base.OnConnectionStateChangedAsync();
        }

        /// <summary>
        /// Runs the whole scan inside ModifyValues. Nothing happens while disconnected. Exceptions
        /// from SCU calls or from XML parsing leave this method before ProcessChanges runs.
        /// </summary>
        public async Task Load(CancellationToken cancellationToken)
        {
            await ModifyValues(async () =>
            {
                if (IsConnected)
                {
                    IsActivityIndicatorActiv = true;
                    string scan = "";
                    // Each SCU call here is given a timeout of 10000 and the caller's cancellation
                    // token.
                    await SCU.startWiFiScanAsync(10000, cancellationToken);

                    // Fetches results up to ten times, waiting 500 ms after each fetch, and stops
                    // at the first reply other than the empty "<ssids/>". If all ten are empty,
                    // scan stays "<ssids/>", the parse finds no service elements and the list
                    // becomes empty. The worst case is ten fetches plus 5 s of delay.
                    for (int i = 0; i < 10; i++)
                    {
                        scan = await SCU.getScanResults_AsTextAsync(10000, cancellationToken);
                        await Task.Delay(500);
                        if (scan != "<ssids/>")
                            break;
                    }
                    XDocument xf = XDocument.Parse(scan);
                    // Takes the ssid attribute of every service element at any depth and removes
                    // duplicates. A service element without an ssid attribute throws
                    // NullReferenceException at .Value.
                    var allFoundNetworks = xf
                        .Descendants("service")
                        .Select(element => element.Attribute("ssid").Value)
                        .Distinct().ToList();

                    // Same extraction for the networks already configured on the device, read from
                    // network elements.
                    xf = XDocument.Parse(await SCU.getConfiguredWifiNetworks_AsTextAsync(10000, cancellationToken));
                    var configuredNetworks = xf
                        .Descendants("network")
                        .Select(element => element.Attribute("ssid").Value)
                        .Distinct().ToList();

                    // Keeps only networks not yet configured. For example, found [A, B, C] and
                    // configured [B] gives [A, C].
                    allFoundNetworks.RemoveAll(item => configuredNetworks.Contains(item));
                    // Assigning a new list raises the NetworkList notification.
                    this.NetworkList = allFoundNetworks;
                    IsActivityIndicatorActiv = false;
                }
            });
        }

        /// <summary>
        /// Returns false after showing an alert for a missing network, an invalid static address or
        /// status 1024, and true otherwise. The busy indicator is switched on first and turned off
        /// on each false path.
        /// </summary>
        public async Task<bool> Save(CancellationToken cancellationToken)
        {
            IsActivityIndicatorActiv = true;
            // The selected network is checked first, so an empty selection is reported even when
            // the address fields are also invalid.
            if (string.IsNullOrEmpty(SelectedNetwork))
            {
                await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoNetworkSelected,
                   AppResources.Ok);
                IsActivityIndicatorActiv = false;
                return false;
            }

            // Static fields are checked only with DHCP off. IP and SubnetMask must hold an
            // address, while gateway and both DNS entries may be left empty. Checks run in field
            // order and stop at the first failure.
            if (!DHCP)
            {
                if (!ValidateIPv4(IP))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideIP,
                    AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
                if (!ValidateIPv4(SubnetMask))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideSubnetMask,
                    AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
                if (!ValidateIPv4OptionalInput(Standardgateway))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideStandardGateway,
                    AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
                if (!ValidateIPv4OptionalInput(DNS1))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideDNS1,
                    AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
                if (!ValidateIPv4OptionalInput(DNS2))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideDNS2,
                    AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
            }

            // Both branches build the same elements in the same order. Here dhcp is 1, the
            // address, metric and DNS elements are empty, and only ssid and password carry user
            // text.
            uint status = 0;
            if (DHCP)
            {
                var fieldStringHead = "<dhcp>";
                var fieldStringTail = "</dhcp>";
                // HtmlEncode escapes characters such as <, > and &, so text from the user cannot
                // add or close XML elements.
                var dhcpfieldString = fieldStringHead + HttpUtility.HtmlEncode("1") + fieldStringTail;

                fieldStringHead = "<ipv4>";
                fieldStringTail = "</ipv4>";
                var ipFieldString = fieldStringHead + fieldStringTail;

                fieldStringHead = "<maskv4>";
                fieldStringTail = "</maskv4>";
                var maskFieldString = fieldStringHead + fieldStringTail;

                fieldStringHead = "<gatewayv4>";
                fieldStringTail = "</gatewayv4>";
                var gatewayFieldString = fieldStringHead + fieldStringTail;

                fieldStringHead = "<metric>";
                fieldStringTail = "</metric>";
                var metricFieldString = fieldStringHead + fieldStringTail;

                fieldStringHead = "<dnsv4>";
                fieldStringTail = "</dnsv4>";
                var dnsFieldString = fieldStringHead + fieldStringTail;

                fieldStringHead = "<dnsv4_2>";
                fieldStringTail = "</dnsv4_2>";
                var dns2FieldString = fieldStringHead + fieldStringTail;

                fieldStringHead = "<ssid>";
                fieldStringTail = "</ssid>";
                // The SSID goes into the document and is also passed on its own as UTF-8 bytes in
                // the call below.
                var ssidFieldString = fieldStringHead + HttpUtility.HtmlEncode(SelectedNetwork) + fieldStringTail;

                fieldStringHead = "<password>";
                fieldStringTail = "</password>";
                var passwordFieldString = fieldStringHead + HttpUtility.HtmlEncode(Password) + fieldStringTail;

                fieldStringHead = "<wifisettings>";
                fieldStringTail = "</wifisettings>";
                // For SSID "Lab" and password "pw" this yields
                // <wifisettings><dhcp>1</dhcp><ipv4></ipv4><maskv4></maskv4><gatewayv4></gatewayv4><metric></metric><dnsv4></dnsv4><dnsv4_2></dnsv4_2><ssid>Lab</ssid><password>pw</password></wifisettings>.
                var settingsString = fieldStringHead
                    + dhcpfieldString
                    + ipFieldString
                    + maskFieldString
                    + gatewayFieldString
                    + metricFieldString
                    + dnsFieldString
                    + dns2FieldString
                    + ssidFieldString
                    + passwordFieldString
                    + fieldStringTail;
                status = await SCU.setWiFiSettingsAsync(Encoding.UTF8.GetBytes(SelectedNetwork), Encoding.UTF8.GetBytes(settingsString), 10000, cancellationToken);
            }
            else
            {
                var fieldStringHead = "<dhcp>";
                var fieldStringTail = "</dhcp>";
                // Static branch: dhcp is 0 and the validated address fields are filled in.
                // Optional fields left empty give empty elements. Metric stays empty here too.
                var dhcpfieldString = fieldStringHead + HttpUtility.HtmlEncode("0") + fieldStringTail;

                fieldStringHead = "<ipv4>";
                fieldStringTail = "</ipv4>";
                var ipFieldString = fieldStringHead + HttpUtility.HtmlEncode(IP) + fieldStringTail;

                fieldStringHead = "<maskv4>";
                fieldStringTail = "</maskv4>";
                var maskFieldString = fieldStringHead + HttpUtility.HtmlEncode(SubnetMask) + fieldStringTail;

                fieldStringHead = "<gatewayv4>";
                fieldStringTail = "</gatewayv4>";
                var gatewayFieldString = fieldStringHead + HttpUtility.HtmlEncode(Standardgateway) + fieldStringTail;

                fieldStringHead = "<metric>";
                fieldStringTail = "</metric>";
                var metricFieldString = fieldStringHead + fieldStringTail;

                fieldStringHead = "<dnsv4>";
                fieldStringTail = "</dnsv4>";
                var dnsFieldString = fieldStringHead + HttpUtility.HtmlEncode(DNS1) + fieldStringTail;

                fieldStringHead = "<dnsv4_2>";
                fieldStringTail = "</dnsv4_2>";
                var dns2FieldString = fieldStringHead + HttpUtility.HtmlEncode(DNS2) + fieldStringTail;

                fieldStringHead = "<ssid>";
                fieldStringTail = "</ssid>";
                var ssidFieldString = fieldStringHead + HttpUtility.HtmlEncode(SelectedNetwork) + fieldStringTail;

                fieldStringHead = "<password>";
                fieldStringTail = "</password>";
                var passwordFieldString = fieldStringHead + HttpUtility.HtmlEncode(Password) + fieldStringTail;

                fieldStringHead = "<wifisettings>";
                fieldStringTail = "</wifisettings>";
                var settingsString = fieldStringHead
                    + dhcpfieldString
                    + ipFieldString
                    + maskFieldString
                    + gatewayFieldString
                    + metricFieldString
                    + dnsFieldString
                    + dns2FieldString
                    + ssidFieldString
                    + passwordFieldString
                    + fieldStringTail;
                status = await SCU.setWiFiSettingsAsync(Encoding.UTF8.GetBytes(SelectedNetwork), Encoding.UTF8.GetBytes(settingsString), 10000, cancellationToken);
            }

            // Only 1024 is treated as a failure, reported with the ArcSenseSetupWrongPW message.
            // Every other status, including 0, returns true.
            if (status == 1024)
            {
                await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupWrongPW,
                   AppResources.Ok);
                IsActivityIndicatorActiv = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Async form for modifiers that await SCU calls. If the modifier throws, the snapshot is
        /// never compared and DidChangeValues is not reset.
        /// </summary>
        private async Task ModifyValues(Func<Task> modifier)
        {
            var last = LastValues();
            await modifier();
            ProcessChanges(last);
        }

        /// <summary>
        /// Synchronous form with the same snapshot, run and compare steps.
        /// </summary>
        private void ModifyValues(Action modifier)
        {
            var last = LastValues();
            modifier();
            ProcessChanges(last);
        }

        /// <summary>
        /// The snapshot covers DHCP and the five address fields only, not the SSID, password or
        /// MAC.
        /// </summary>
        private (bool dhcp, string ip, string subnetMask, string standardgateway,
                    string dns1, string dns2) LastValues() => (dhcp, ip, subnetMask, standardgateway, dns1, dns2);

        /// <summary>
        /// Compares the snapshot with the current values and raises one notification per changed
        /// field. These can repeat notifications the setters already raised. A DHCP change also
        /// notifies isDHCPoff. DidChangeValues is then cleared, whatever the modifier set.
        /// </summary>
        private void ProcessChanges((bool dhcp, string ip, string subnetMask, string standardgateway,
                    string dns1, string dns2) last)
        {
            if (last.dhcp != DHCP)
            {
                FirePropertyChanged(nameof(DHCP));
                FirePropertyChanged(nameof(isDHCPoff));
            }
            if (last.ip != IP)
                FirePropertyChanged(nameof(IP));
            if (last.subnetMask != SubnetMask)
                FirePropertyChanged(nameof(SubnetMask));
            if (last.standardgateway != Standardgateway)
                FirePropertyChanged(nameof(Standardgateway));
            if (last.dns1 != DNS1)
                FirePropertyChanged(nameof(DNS1));
            if (last.dns2 != DNS2)
                FirePropertyChanged(nameof(DNS2));
            DidChangeValues = false;
        }

        #region Public Properties
        /// <summary>
        /// The private setter notifies only on a real change. The class sets it to true through
        /// user-facing setters and to false in ProcessChanges.
        /// </summary>
        public bool DidChangeValues
        {
            get => didChangeLocValues;
            private set
            {
                if (value != didChangeLocValues)
                {
                    didChangeLocValues = value;
                    FirePropertyChanged(nameof(DidChangeValues));
                }
            }
        }

        /// <summary>
        /// Bound to the busy indicator. It notifies only on a real change, so repeated true or
        /// false assignments are silent.
        /// </summary>
        public bool IsActivityIndicatorActiv
        {
            get => isActivityIndicatorActiv;
            private set
            {
                if (value != isActivityIndicatorActiv)
                {
                    isActivityIndicatorActiv = value;
                    FirePropertyChanged(nameof(IsActivityIndicatorActiv));
                }
            }
        }

        /// <summary>
        /// Notifies on every assignment, even when the same list instance is assigned again.
        /// </summary>
        public List<string> NetworkList
        {
            get => networkList; set
            {
                networkList = value;
                FirePropertyChanged(nameof(NetworkList));
            }
        }

        /// <summary>
        /// A changed selection marks the model as edited. Save treats null or empty as no network
        /// chosen.
        /// </summary>
        public string SelectedNetwork
        {
            get => selectedNetwork; set
            {
                if (selectedNetwork != value)
                {
                    selectedNetwork = value;
                    DidChangeValues = true;
                    FirePropertyChanged(nameof(SelectedNetwork));
                }
            }
        }

        public string Password
        {
            get => password; set
            {
                if (password != value)
                {
                    password = value;
                    DidChangeValues = true;
                    FirePropertyChanged(nameof(Password));
                }
            }
        }

        /// <summary>
        /// Besides notifying, keeps isDHCPoff equal to the inverse, which raises its own
        /// notification.
        /// </summary>
        public bool DHCP
        {
            get => dhcp; set
            {
                if (dhcp != value)
                {
                    dhcp = value;
                    isDHCPoff = !dhcp;
                    DidChangeValues = true;
                    FirePropertyChanged(nameof(DHCP));
                }
            }
        }

        /// <summary>
        /// Notifies on every assignment. Setting it directly does not change DHCP, so the two can
        /// disagree.
        /// </summary>
        public bool isDHCPoff
        {
            get => dhcpoff; set
            {
                dhcpoff = value;
                FirePropertyChanged(nameof(isDHCPoff));
            }
        }

        /// <summary>
        /// Assigning the current value does nothing. A different null value throws
        /// ArgumentNullException before the field changes. SubnetMask, Standardgateway, DNS1 and
        /// DNS2 follow the same pattern.
        /// </summary>
        public string IP
        {
            get => ip; set
            {
                if (ip != value)
                {
                    if(value == null)
                    {
                        throw new ArgumentNullException(nameof(IP));
                    }
                    ip = value;
                    DidChangeValues = true;
                    FirePropertyChanged(nameof(IP));
                }
            }
        }

        public string SubnetMask
        {
            get => subnetMask; set
            {
                if (subnetMask != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException(nameof(SubnetMask));
                    }
                    subnetMask = value;
                    DidChangeValues = true;
                    FirePropertyChanged(nameof(SubnetMask));
                }
            }
        }

        public string Standardgateway
        {
            get => standardgateway;
            set
            {
                if (standardgateway != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException(nameof(Standardgateway));
                    }
                    standardgateway = value;
                    DidChangeValues = true;
                    FirePropertyChanged(nameof(Standardgateway));
                }
            }
        }

        public string DNS1
        {
            get => dns1;
            set
            {
                if (dns1 != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException(nameof(DNS1));
                    }
                    dns1 = value;
                    DidChangeValues = true;
                    FirePropertyChanged(nameof(DNS1));
                }
            }
        }

        public string DNS2
        {
            get => dns2;
            set
            {
                if (dns2 != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException(nameof(DNS2));
                    }
                    dns2 = value;
                    DidChangeValues = true;
                    FirePropertyChanged(nameof(DNS2));
                }
            }
        }

        /// <summary>
        /// Unlike the address fields, it accepts null and does not set DidChangeValues.
        /// </summary>
        public string MacAdr
        {
            get { return macAdr; }
            set
            {
                if (macAdr != value)
                {
                    macAdr = value;
                    FirePropertyChanged(nameof(MacAdr));
                }
            }
        }
        #endregion

        #region IPv4 validation
        public bool ValidateIPv4(string ipString)
        {
            if (String.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }
            return ValidateIPv4OptionalInput(ipString);
        }

        public bool ValidateIPv4OptionalInput(string ipString)
        {
            byte tempForParsing;

            if (ipString == "")
            {
                return true;
            }
            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }
            return splitValues.All(r => byte.TryParse(r, out tempForParsing));
        }
        #endregion

        /// <summary>
        /// Forwards to the base implementation. CallerMemberName fills in the property name only
        /// when no argument is given, and every call here passes one explicitly.
        /// </summary>
        protected override void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.FirePropertyChanged(propertyName);
        }
    }
    #endregion
}
