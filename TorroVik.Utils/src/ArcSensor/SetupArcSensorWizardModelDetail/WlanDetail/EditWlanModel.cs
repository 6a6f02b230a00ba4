/*
 * Backs an edit screen for one Wi-Fi network's settings on a device reached through the machine
 * connection. When the connection reports connected, Load fetches the settings as XML and copies
 * DHCP and the IPv4 fields into the model. Through ModifyValues, it then raises change
 * notifications only for values that differ from a snapshot taken beforehand. Save validates the
 * static fields when DHCP is off, builds an XML wifisettings message from the current values and
 * sends it, turning status 1024 into a wrong-password alert. The editable setters set
 * DidChangeValues, and a load clears it again.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Xml;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using System.Runtime.CompilerServices;
using System.Web;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.WlanDetail
{
    public class EditWlanModel : SpeedNetModel
    {
        private string password = "";

        /// <summary>
        /// Starts true while dhcpoff starts false, so isDHCPoff already mirrors the inverse of DHCP
        /// before any change.
        /// </summary>
        private bool dhcp = true;

        /// <summary>
        /// ip through dns2 start empty, their setters throw on null, and Load substitutes empty
        /// text for missing XML nodes, so these fields stay non-null.
        /// </summary>
        private string ip = "";

        private string subnetMask = "";

        private string standardgateway = "";

        private string dns1 = "";

        private string dns2 = "";
        private string macAdr = "";

        /// <summary>
        /// SSID of the network being edited; it is sent as the key for both reading and writing,
        /// and it is also embedded in the saved message.
        /// </summary>
        private string actualSSID;

        /// <summary>
        /// Set by the editable setters and cleared by ProcessChanges after a load.
        /// </summary>
        private bool didChangeLocValues;

        private bool isActivityIndicatorActiv;

        private bool dhcpoff;

        /// <summary>
        /// Only stores the connection and SSID; loading starts from OnConnectionStateChangedAsync,
        /// not from here.
        /// </summary>
        public EditWlanModel(MachineConnection machineConnection, string actualSSID)
        {
            MachineConnection = machineConnection;
            this.actualSSID = actualSSID;
            IsArcSensor = true;
            ShouldAutoconnect = true;
        }

        /// <summary>
        /// Reloads the settings whenever the state changes to connected. A failure clears the
        /// indicator that Load left on and shows the exception message. The base handler runs
        /// afterwards in either case.
        /// </summary>
        protected async override Task OnConnectionStateChangedAsync()
        {
            if (base.IsConnected)
            {
                try
                {
                    await Load(CancellationToken.None);
                }
                catch (Exception ex)
                {
                    IsActivityIndicatorActiv = false;
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, ex.Message, AppResources.Ok);
                }
            }
            await base.OnConnectionStateChangedAsync();
        }

        public async Task Load(CancellationToken cancellationToken)
        {
            // Wrapped so that change notifications for the six tracked values fire after the
            // fields below are written directly.
            await ModifyValues(async delegate
            {
                if (IsConnected)
                {
                    IsActivityIndicatorActiv = true;
                    // The SSID goes out as UTF-8 bytes, and the reply is XML text with a
                    // wifisettings root.
                    string seinText = await base.SCU.getWiFiSettings_AsTextAsync(Encoding.UTF8.GetBytes(actualSSID), 10000, cancellationToken);
                    XmlDocument stuff = new XmlDocument();
                    // A null resolver keeps LoadXml from resolving external resources such as DTDs
                    // named in the reply.
                    stuff.XmlResolver = null;
                    stuff.LoadXml(seinText);
                    string xmlNodeFirst = stuff.SelectSingleNode("wifisettings/dhcp")?.InnerText;
                    // A missing dhcp node counts as "0" and turns DHCP off, and "1" turns it on;
                    // any other text leaves DHCP unchanged. DHCP goes through its setter, which
                    // also updates isDHCPoff.
                    if ((xmlNodeFirst != null ? xmlNodeFirst : "0") == "0")
                    {
                        DHCP = false;
                    }
                    else if (xmlNodeFirst == "1")
                    {
                        DHCP = true;
                    }
                    // Address values are written to backing fields, not properties, so nothing is
                    // notified here; ProcessChanges raises the notifications afterwards by
                    // comparing with the snapshot. Missing nodes become empty strings.
                    string ipText = stuff.SelectSingleNode("wifisettings/ipv4")?.InnerText;
                    ip = ((ipText != null) ? ipText : "");
                    string maskText = stuff.SelectSingleNode("wifisettings/maskv4")?.InnerText;
                    subnetMask = ((maskText != null) ? maskText : "");
                    string gatewayText = stuff.SelectSingleNode("wifisettings/gatewayv4")?.InnerText;
                    standardgateway = ((gatewayText != null) ? gatewayText : "");
                    string dns1Text = stuff.SelectSingleNode("wifisettings/dnsv4")?.InnerText;
                    dns1 = ((dns1Text != null) ? dns1Text : "");
                    string dns2Text = stuff.SelectSingleNode("wifisettings/dnsv4_2")?.InnerText;
                    dns2 = ((dns2Text != null) ? dns2Text : "");
                    // Reached only on success; if the request or the parsing throws, the flag
                    // stays set until the caller clears it.
                    IsActivityIndicatorActiv = false;
                }
            });
        }

        /// <summary>
        /// Returns false when validation fails or the device answers status 1024, and true
        /// otherwise; exceptions from the send propagate after the indicator is cleared.
        /// </summary>
        public async Task<bool> Save(CancellationToken cancellationToken)
        {
            IsActivityIndicatorActiv = true;
            // Static addressing needs a valid IP and mask, while the gateway and both DNS entries
            // may be empty but must be well formed if given. Checking stops at the first failing
            // field, which gets its own alert.
            if (!DHCP)
            {
                if (!ValidateIPv4(IP))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideIP, AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
                if (!ValidateIPv4(SubnetMask))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideSubnetMask, AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
                if (!ValidateIPv4OptionalInput(Standardgateway))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideStandardGateway, AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
                if (!ValidateIPv4OptionalInput(DNS1))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideDNS1, AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
                if (!ValidateIPv4OptionalInput(DNS2))
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoValideDNS2, AppResources.Ok);
                    IsActivityIndicatorActiv = false;
                    return false;
                }
            }

            // Both branches build the same element with a fixed digit, which encoding leaves
            // unchanged.
            string dhcpCommand;
            if (DHCP)
            {
                dhcpCommand = "<dhcp>" + HttpUtility.HtmlEncode("1") + "</dhcp>";
            }
            else
            {
                dhcpCommand = "<dhcp>" + HttpUtility.HtmlEncode("0") + "</dhcp>";
            }

            // Each value is HTML-encoded so that characters such as < and & in user input cannot
            // break the XML; the address fields are sent even when DHCP is on.
            string ip = "<ipv4>" + HttpUtility.HtmlEncode(IP) + "</ipv4>";
            string maskv4 = "<maskv4>" + HttpUtility.HtmlEncode(SubnetMask) + "</maskv4>";
            string gateway = "<gatewayv4>" + HttpUtility.HtmlEncode(Standardgateway) + "</gatewayv4>";
            // The metric element is always sent empty.
            string metric = "<metric>" + "" + "</metric>";
            string dns1 = "<dnsv4>" + HttpUtility.HtmlEncode(DNS1) + "</dnsv4>";
            string dns2 = "<dnsv4_2>" + HttpUtility.HtmlEncode(DNS2) + "</dnsv4_2>";
            string ssid = "<ssid>" + HttpUtility.HtmlEncode(actualSSID) + "</ssid>";
            string pw = "<password>" + HttpUtility.HtmlEncode(Password) + "</password>";

            // Element order inside wifisettings: dhcp, ipv4, maskv4, gatewayv4, metric, dnsv4,
            // dnsv4_2, ssid, password.
            string fullSoapMessage = "<wifisettings>" + dhcpCommand + ip + maskv4 + gateway + metric + dns1 + dns2 + ssid + pw + "</wifisettings>";
            uint status;
            // The finally block clears the indicator even if the call throws or is cancelled, so
            // the validation alerts and this path both leave it off.
            try
            {
                status = await SCU.setWiFiSettingsAsync(Encoding.UTF8.GetBytes(actualSSID), Encoding.UTF8.GetBytes(fullSoapMessage), 10000, cancellationToken);
            }
            finally
            {
                IsActivityIndicatorActiv = false;
            }

            // Only status 1024 is treated as a rejected password; every other status counts as
            // success.
            if (status == 1024)
            {
                await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupWrongPW, AppResources.Ok);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Snapshots the six tracked values, runs the modifier, then notifies for those that
        /// changed and resets DidChangeValues. This overload awaits the modifier before comparing.
        /// </summary>
        private async Task ModifyValues(Func<Task> modifier)
        {
            var last = LastValues();
            await modifier();
            ProcessChanges(last);
        }

        private void ModifyValues(Action modifier)
        {
            var last = LastValues();
            modifier();
            ProcessChanges(last);
        }

        /// <summary>
        /// Reads backing fields; the tuple order dhcp, ip, mask, gateway, dns1, dns2 must match
        /// Item1 to Item6 in ProcessChanges. Password and MacAdr are not tracked.
        /// </summary>
        private (bool, string, string, string, string, string) LastValues()
        {
            return (dhcp, ip, subnetMask, standardgateway, dns1, dns2);
        }

        private void ProcessChanges((bool, string, string, string, string, string) last)
        {
            if (last.Item1 != DHCP)
            {
                FirePropertyChanged("DHCP");
                FirePropertyChanged("isDHCPoff");
            }
            if (last.Item2 != IP)
            {
                FirePropertyChanged("IP");
            }
            if (last.Item3 != SubnetMask)
            {
                FirePropertyChanged("SubnetMask");
            }
            if (last.Item4 != Standardgateway)
            {
                FirePropertyChanged("Standardgateway");
            }
            if (last.Item5 != DNS1)
            {
                FirePropertyChanged("DNS1");
            }
            if (last.Item6 != DNS2)
            {
                FirePropertyChanged("DNS2");
            }
            // Values that came from the device are not user edits, so the flag is cleared even if
            // the DHCP setter set it during the modify step.
            DidChangeValues = false;
        }

        public bool DidChangeValues
        {
            get
            {
                return didChangeLocValues;
            }
            private set
            {
                if (value != didChangeLocValues)
                {
                    didChangeLocValues = value;
                    FirePropertyChanged("DidChangeValues");
                }
            }
        }

        /// <summary>
        /// True while a device request is running; only this model sets it, and bindings are told
        /// only on an actual change.
        /// </summary>
        public bool IsActivityIndicatorActiv
        {
            get
            {
                return isActivityIndicatorActiv;
            }
            private set
            {
                if (value != isActivityIndicatorActiv)
                {
                    isActivityIndicatorActiv = value;
                    FirePropertyChanged("IsActivityIndicatorActiv");
                }
            }
        }

        /// <summary>
        /// Unlike the address setters, this one accepts null. The password is never read from the
        /// device, so only a value typed into this model is sent.
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                if (password != value)
                {
                    password = value;
                    DidChangeValues = true;
                    FirePropertyChanged("Password");
                }
            }
        }

        public bool DHCP
        {
            get
            {
                return dhcp;
            }
            set
            {
                if (dhcp != value)
                {
                    dhcp = value;
                    // Keeps isDHCPoff as the inverse of DHCP for bindings that need the negated
                    // value.
                    isDHCPoff = !dhcp;
                    DidChangeValues = true;
                    FirePropertyChanged("DHCP");
                }
            }
        }

        /// <summary>
        /// The setter raises its notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool isDHCPoff
        {
            get
            {
                return dhcpoff;
            }
            set
            {
                dhcpoff = value;
                FirePropertyChanged("isDHCPoff");
            }
        }

        public string IP
        {
            get
            {
                return ip;
            }
            set
            {
                if (ip != value)
                {
                    // The null check runs only when the value differs from the current one; since
                    // ip is never null, any null assignment reaches it and throws.
                    if (value == null)
                    {
                        throw new ArgumentNullException("IP");
                    }
                    ip = value;
                    DidChangeValues = true;
                    FirePropertyChanged("IP");
                }
            }
        }

        public string SubnetMask
        {
            get
            {
                return subnetMask;
            }
            set
            {
                if (subnetMask != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("SubnetMask");
                    }
                    subnetMask = value;
                    DidChangeValues = true;
                    FirePropertyChanged("SubnetMask");
                }
            }
        }

        public string Standardgateway
        {
            get
            {
                return standardgateway;
            }
            set
            {
                if (standardgateway != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("Standardgateway");
                    }
                    standardgateway = value;
                    DidChangeValues = true;
                    FirePropertyChanged("Standardgateway");
                }
            }
        }

        public string DNS1
        {
            get
            {
                return dns1;
            }
            set
            {
                if (dns1 != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("DNS1");
                    }
                    dns1 = value;
                    DidChangeValues = true;
                    FirePropertyChanged("DNS1");
                }
            }
        }

        public string DNS2
        {
            get
            {
                return dns2;
            }
            set
            {
                if (dns2 != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("DNS2");
                    }
                    dns2 = value;
                    DidChangeValues = true;
                    FirePropertyChanged("DNS2");
                }
            }
        }

        /// <summary>
        /// Not part of the snapshot, and changing it does not set DidChangeValues.
        /// </summary>
        public string MacAdr
        {
            get { return macAdr; }
            set
            {
                if (macAdr != value)
                {
                    macAdr = value;
                    FirePropertyChanged("MacAdr");
                }
            }
        }

        /// <summary>
        /// Required-field check: null, empty and whitespace-only input fail before the format
        /// check.
        /// </summary>
        public bool ValidateIPv4(string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            return ValidateIPv4OptionalInput(ipString);
        }

        public bool ValidateIPv4OptionalInput(string ipString)
        {
            if (ipString == "")
            {
                return true;
            }

            string[] splitValues = ipString.Split(new char[] { '.' });
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;
            return splitValues.All(r => byte.TryParse(r, out tempForParsing));
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed; every call
        /// in this class passes one explicitly.
        /// </summary>
        protected override void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.FirePropertyChanged(propertyName);
        }
    }
}
