/*
 * Runs a seven-page device setup wizard, steps 0 to 6, with one nested page model each for
 * location, LAN, WLAN, time, resistance compensation, wire type and a closing countdown. NextStep
 * saves the active page when it reports changes and advances only if the save succeeds.
 * PreviousStep reloads the active page from the device, which drops unsaved edits, and then moves
 * back. Each data page listens to the wizard's ConnectionStateChanged event, loading on connect
 * and blanking its fields on disconnect. Loads run inside ModifyValues, which snapshots fields,
 * notifies for those that differ afterwards and clears DidChangeValues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;
using Xamarin.Forms;

namespace TorroVik.Utils.ArcSensor
{
    /// <summary>
    /// Holds the current step and the page models. The nested data models get this instance as
    /// their parent and reach the device through its parent.SCU calls, its connection state and its
    /// ConnectionStateChanged event.
    /// </summary>
    public class SetupArcSensorWizardModel : SpeedNetModel
    {
        /// <summary>
        /// Highest step index, and also the denominator in TitleText. Steps 0 to 6 are seven pages,
        /// but the counter only ever shows 1/6 to 6/6.
        /// </summary>
        private const int MaxStep = 6;
        private const int MinStep = 0;

        private INavigation navigation;

        public int CurrentStep
        {
            get => currentStep;

            // Setting the step refreshes the title and, through the FirePropertyChanged override,
            // every flag derived from the step.
            private set
            {
                currentStep = value;

                // Only steps 0 to 5 update the title. Step 3 gives "4", stored as the prefix plus
                // " 4/6". For step 6 the test 7 <= 6 fails, so the last page keeps the 6/6 title
                // of page 5.
                if(value+1 <= MaxStep)
                {
                    TitleText = (value + 1).ToString();
                }

                // CallerMemberName passes "CurrentStep", which the override below recognises and
                // fans out to the dependent flags.
                FirePropertyChanged();
            }
        }

        private int currentStep;

        private string titleText;
        public string TitleText
        {
            get => titleText;
            set
            {
                // Stores a composed string rather than the value given. Setting "2" stores the
                // resource prefix, a space and "2/6", so reading TitleText back never returns what
                // was assigned.
                titleText = AppResources.ArcSenseWizardWeldCubeConnectorSetup + " " +  value +"/"+  MaxStep;
                FirePropertyChanged();
            }
        }

        /// <summary>
        /// For any step from 0 to 6 exactly one of these seven flags is true, and the page sections
        /// bind to them.
        /// </summary>
        public bool IsStep0Active => CurrentStep == 0;
        public bool IsStep1Active => CurrentStep == 1;
        public bool IsStep2Active => CurrentStep == 2;
        public bool IsStep3Active => CurrentStep == 3;
        public bool IsStep4Active => CurrentStep == 4;
        public bool IsStep5Active => CurrentStep == 5;
        public bool IsStep6Active => CurrentStep == 6;

        /// <summary>
        /// True only on steps 1 to 5, the pages that edit device settings.
        /// </summary>
        public bool IsNotFirstorLastStepActive => !IsStep0Active && !IsStep6Active;

        /// <summary>
        /// These two flags read only CurrentStep. PreviousStep and NextStep check them, which keeps
        /// the step within 0..6.
        /// </summary>
        public bool IsPreviousStepPossible => CurrentStep > MinStep;
        public bool IsNextStepPossible => CurrentStep < MaxStep;

        /// <summary>
        /// Queues its work on the UI thread and returns at once. When the page being left has
        /// unsaved edits, that page reloads from the device first, so going back discards the edits
        /// instead of keeping them for the next visit.
        /// </summary>
        public void PreviousStep()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // At most one branch can match, because only one step flag is true. Step 6 has no
                // data to reload. Load also clears DidChangeValues through ProcessChanges.
                if(IsStep0Active && SetupLocale.DidChangeValues )
                {
                    await SetupLocale.Load(CancellationToken.None);
                }
                else if (IsStep1Active && SetupLan.DidChangeValues)
                {
                    await SetupLan.Load(CancellationToken.None);
                }
                else if (IsStep2Active && SetupWlan.DidChangeValues)
                {
                    await SetupWlan.Load(CancellationToken.None);
                }
                else if (IsStep3Active && SetupTime.DidChangeValues)
                {
                    await SetupTime.Load(CancellationToken.None);
                }
                else if (IsStep4Active && SetupRCompensation.DidChangeValues)
                {
                    await SetupRCompensation.Load(CancellationToken.None);
                }
                else if (IsStep5Active && SetupWireType.DidChangeValues)
                {
                    await SetupWireType.Load(CancellationToken.None);
                }

                // Checked after the reload has been awaited, so the decrement uses the step as it
                // stands once loading has finished.
                if (IsPreviousStepPossible)
                {
                    CurrentStep--;
                }
            });
        }

        /// <summary>
        /// Started by NextStep on the UI thread. It saves the active page when needed, sends the
        /// completion notice after page 5 and then advances. A failed save leaves the user on the
        /// same page, and the page model shows its own dialog.
        /// </summary>
        async void DoNextStep()
        {
            // Stays true for a page that has nothing to save, so an unchanged page advances
            // without any device call.
            bool do_next_step = true;

            // The location page also saves without edits when the name is blank or the device
            // reported no name. In that case Load copies MachineID into Name, but ProcessChanges
            // then clears DidChangeValues. Without these extra checks that default name would
            // never be written to the device.
            if (IsStep0Active && (SetupLocale.DidChangeValues || string.IsNullOrWhiteSpace(SetupLocale.Name) || string.IsNullOrWhiteSpace(SetupLocale.CurNameOnArcSensor) ))
            {
                do_next_step = await SetupLocale.Save(CancellationToken.None);

                if (do_next_step)
                {
                    // Rebuilds the footer with the name that was just saved, so the new location
                    // name shows at once.
                    FooterText = await SpeedNetBasedModel.StatusBarTextAsync(MachineConnection, IsConnected, SetupLocale.Name);
                }
            }
            else if (IsStep1Active && SetupLan.DidChangeValues)
            {
                do_next_step = await SetupLan.Save(CancellationToken.None);
            }
            else if (IsStep2Active && SetupWlan.DidChangeValues)
            {
                do_next_step = await SetupWlan.Save(CancellationToken.None);
            }
            else if (IsStep3Active && SetupTime.DidChangeValues)
            {
                do_next_step = await SetupTime.Save(CancellationToken.None);
            }
            else if (IsStep4Active && SetupRCompensation.DidChangeValues)
            {
                do_next_step = await SetupRCompensation.Save(CancellationToken.None);
            }
            else if (IsStep5Active && SetupWireType.DidChangeValues)
            {
                do_next_step = await SetupWireType.Save(CancellationToken.None);
            }

            // Runs only after the wire-type page has saved successfully. Any connection state
            // other than LAN selects the WLAN services for the endpoint lookup.
            if (IsStep5Active && do_next_step)
            {
                MachineServices machineServices;

                if (ActualConnectionState == ConnectionState.LAN)
                    machineServices = MachineServices.LAN;
                else
                    machineServices = MachineServices.WLAN;

                // The lookup returns a disposable along with the address and port to use. The
                // using block keeps it alive until the request has finished.
                using (MachineConnection.GetTCPEndPoint(MachineConnection.DefaultHTTPSPort, out IPEndPoint localAddress, machineServices, System.Threading.CancellationToken.None))
                {
                    using (var httpClient = MCUHttpClient.NewHttpClient())
                    {
                        try
                        {
                            var url = new Uri($"https://{localAddress.Address}:{localAddress.Port}/installationFinished.cgi");
                            _ = await httpClient.PostAsync(url, new ByteArrayContent(Encoding.UTF8.GetBytes("")), CancellationToken.None);
                        }
                        catch (Exception e)
                        {
                            // On failure the error is logged and the method returns before
                            // advancing, so the user stays on page 5. Pressing Next again skips
                            // the save, because it already cleared DidChangeValues, and retries
                            // the notice.
                            MCUDebug.WriteLine($"Error while installationFinished:{e}");
                            return;
                        }
                    }
                }
            }

            // Entering page 6 starts the countdown, which runs for about six seconds and then pops
            // the wizard page.
            if(IsNextStepPossible && do_next_step)
            {
                CurrentStep++;

                if (IsStep6Active)
                {
                    await SetupFinish.StartTimer();
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread and returns immediately. DoNextStep runs there without being
        /// awaited.
        /// </summary>
        public void NextStep()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DoNextStep();
            });
        }

        /// <summary>
        /// Extends the base notification. A change of CurrentStep fans out to every property
        /// computed from it, so bindings on those flags refresh. All other names pass through
        /// unchanged.
        /// </summary>
        protected override void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.FirePropertyChanged(propertyName);

            // The recursive calls carry other property names, so this branch runs once per step
            // change.
            if(propertyName == nameof(CurrentStep))
            {
                FirePropertyChanged(nameof(IsPreviousStepPossible));
                FirePropertyChanged(nameof(IsNextStepPossible));
                FirePropertyChanged(nameof(IsNotFirstorLastStepActive));

                FirePropertyChanged(nameof(IsStep0Active));
                FirePropertyChanged(nameof(IsStep1Active));
                FirePropertyChanged(nameof(IsStep2Active));
                FirePropertyChanged(nameof(IsStep3Active));
                FirePropertyChanged(nameof(IsStep4Active));
                FirePropertyChanged(nameof(IsStep5Active));
                FirePropertyChanged(nameof(IsStep6Active));
            }

        }

        public SetupLocaleModel SetupLocale { get; }
        public SetupLanModel SetupLan { get; }
        public SetupWlanModel SetupWlan { get; }
        public SetupTimeModel SetupTime { get; }
        public SetupRCompensationModel SetupRCompensation { get; }
        public SetupWireTypeModel SetupWireType { get; }
        public SetupFinishModel SetupFinish { get; }

        /// <summary>
        /// CurrentStep is set before MachineConnection and the page models exist. That works
        /// because the title and step flags read only currentStep. Each data model subscribes to
        /// this instance's ConnectionStateChanged in its own constructor.
        /// </summary>
        public SetupArcSensorWizardModel(MachineConnection machineConnection, INavigation navigation)
        {
            CurrentStep = 0;
            MachineConnection = machineConnection;

            SetupLocale = new SetupLocaleModel(this);
            // The wizard listens to each data page so that a change of its DidChangeValues
            // re-raises the navigation flags. SetupFinish is not hooked up.
            SetupLocale.PropertyChanged += Data_PropertyChanged;

            SetupLan = new SetupLanModel(this);
            SetupLan.PropertyChanged += Data_PropertyChanged;

            SetupTime = new SetupTimeModel(this);
            SetupTime.PropertyChanged += Data_PropertyChanged;

            SetupWlan = new SetupWlanModel(this);
            SetupWlan.PropertyChanged += Data_PropertyChanged;

            SetupRCompensation = new SetupRCompensationModel(this);
            SetupRCompensation.PropertyChanged += Data_PropertyChanged;

            SetupWireType = new SetupWireTypeModel(this);
            SetupWireType.PropertyChanged += Data_PropertyChanged;

            // SetupFinish gets the navigation so it can pop the wizard when its countdown ends.
            SetupFinish = new SetupFinishModel(navigation);
            this.navigation = navigation;
        }

        /// <summary>
        /// Every nameof here yields the same string, "DidChangeValues", so a flag change on any
        /// data page matches. Both re-raised flags read only CurrentStep, so bindings re-evaluate
        /// them even though their values stay the same.
        /// </summary>
        void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(SetupLocaleModel.DidChangeValues) ||
                e.PropertyName == nameof(SetupLan.DidChangeValues) ||
                e.PropertyName == nameof(SetupTime.DidChangeValues) ||
                e.PropertyName == nameof(SetupWlan.DidChangeValues) ||
                e.PropertyName == nameof(SetupWireType.DidChangeValues) ||
                e.PropertyName == nameof(SetupRCompensation.DidChangeValues))
            {
                FirePropertyChanged(nameof(IsPreviousStepPossible));
                FirePropertyChanged(nameof(IsNextStepPossible));
            }
        }

        /// <summary>
        /// Adds nothing to the base behaviour. The page models react to connection changes through
        /// their own ConnectionStateChanged handlers.
        /// </summary>
        protected override async Task OnConnectionStateChangedAsync()
        {
            await base.OnConnectionStateChangedAsync();
        }

        /// <summary>
        /// Final page. It shows a countdown and leaves the wizard when the count reaches zero. It
        /// has no device data, no Save and no DidChangeValues.
        /// </summary>
        public class SetupFinishModel : INotifyPropertyChanged
        {
            private INavigation navigation;

            public SetupFinishModel(INavigation navigation)
            {
                this.navigation = navigation;
            }

            string timerText = "";
            public string TimerText
            {
                get => timerText;
                set
                {
                    timerText = value;
                    FirePropertyChanged();
                }
            }

            /// <summary>
            /// Counts from 5 down to 0 and updates TimerText before each one-second delay. That
            /// makes six texts, ending with the label followed by " 0", and about six seconds in
            /// total. The wizard page is then popped from the navigation stack.
            /// </summary>
            internal async Task StartTimer()
            {
                for (var i = 5; i >= 0; i--)
                {
                    TimerText = $"{AppResources.ArcSenseSetupTimer} {i}";
                    await Task.Delay(1000);
                }

                await navigation.PopAsync();
            }

            #region INotifyPropertyChanged implementation

            public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// CallerMemberName makes each setter report its own property name.
            /// </summary>
            protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }


        /// <summary>
        /// Edits the device's LAN addressing. Loaded values go straight into backing fields inside
        /// ModifyValues. User edits go through setters that set DidChangeValues. Save writes all
        /// fields to the device as one XML document.
        /// </summary>
        public class SetupLanModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Port number of the Management interface, taken from its pn attribute. It stays 0
            /// until setCurrentInterfaceValues has read it, and both the IP settings read and the
            /// IP settings write use it.
            /// </summary>
            private uint portNumber;

            readonly SpeedNetModel parent;

            bool didChangeLocValues;
            /// <summary>
            /// Dirty flag that the wizard reads to decide whether leaving the page needs a save or
            /// a reload. The private setter notifies only on an actual change.
            /// </summary>
            public bool DidChangeValues
            {
                get => didChangeLocValues;
                private set
                {
                    if (value != didChangeLocValues)
                    {
                        didChangeLocValues = value;
                        FirePropertyChanged();
                    }
                }
            }
            private bool isActivityIndicatorActiv;
            /// <summary>
            /// Busy indicator around device calls. It is set true before each load or save and
            /// false after it, and every early return from Save clears it.
            /// </summary>
            public bool IsActivityIndicatorActiv
            {
                get => isActivityIndicatorActiv;
                private set
                {
                    if (value != isActivityIndicatorActiv)
                    {
                        isActivityIndicatorActiv = value;
                        FirePropertyChanged();
                    }
                }
            }

            private bool dhcp;
            /// <summary>
            /// While dhcpSetupHelper is set, the setter runs even for an unchanged value. The first
            /// value from the device after construction or a disconnect is therefore applied and
            /// mirrored into isDHCPoff without counting as an edit. Later changes mark the page
            /// dirty.
            /// </summary>
            public bool DHCP
            {
                get => dhcp;
                set
                {
                    if (dhcp != value || dhcpSetupHelper)
                    {
                        dhcp = value;
                        // Keeps the inverse flag in step for bindings. Its own setter raises its
                        // change event.
                        isDHCPoff = !dhcp;

                        if (dhcpSetupHelper)
                        {
                            dhcpSetupHelper = false;
                        }
                        else
                        {
                            DidChangeValues = true;
                        }
                        FirePropertyChanged();
                    }
                }
            }
            /// <summary>
            /// Armed initially and again on disconnect, and consumed by the next DHCP assignment.
            /// </summary>
            bool dhcpSetupHelper = true;

            /// <summary>
            /// Starts true to match the initial dhcp value of false.
            /// </summary>
            private bool dhcpoff = true;
            public bool isDHCPoff
            {
                get => dhcpoff;
                set
                {
                    dhcpoff = value;
                    FirePropertyChanged();
                }
            }

            private string ip = "";
            /// <summary>
            /// Rejects null with ArgumentNullException but accepts an empty string. Only a real
            /// change marks the page dirty. SubnetMask, Standardgateway, DNS1 and DNS2 below follow
            /// the same rule.
            /// </summary>
            public string IP
            {
                get => ip;
                set
                {
                    if (ip != value)
                    {
                        ip = value ?? throw new ArgumentNullException(nameof(IP));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            private string currentip = "";
            /// <summary>
            /// The address the interface currently has, as read from the device. It is display only
            /// and never marks the page dirty.
            /// </summary>
            public string CurrentIP
            {
                get => currentip;
                set
                {
                    if (currentip != value)
                    {
                        currentip = value;

                        FirePropertyChanged();
                    }
                }
            }

            private string subnetMask = "";
            public string SubnetMask
            {
                get => subnetMask;
                set
                {
                    if (subnetMask != value)
                    {
                        subnetMask = value ?? throw new ArgumentNullException(nameof(SubnetMask));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            private string standardgateway = "";
            public string Standardgateway
            {
                get => standardgateway;
                set
                {
                    if (standardgateway != value)
                    {
                        standardgateway = value ?? throw new ArgumentNullException(nameof(Standardgateway));
                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            private string dns1 = "";
            public string DNS1
            {
                get => dns1;
                set
                {
                    if (dns1 != value)
                    {
                        dns1 = value ?? throw new ArgumentNullException(nameof(DNS1));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            private string dns2 = "";
            public string DNS2
            {
                get => dns2;
                set
                {
                    if (dns2 != value)
                    {
                        dns2 = value ?? throw new ArgumentNullException(nameof(DNS2));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            private string macAdr = "";
            /// <summary>
            /// MAC address of the Management interface, filled by setCurrentInterfaceValues.
            /// Display only.
            /// </summary>
            public string MacAdr
            {
                get => macAdr;
                set
                {
                    if (macAdr != value)
                    {
                        macAdr = value;
                        FirePropertyChanged();
                    }
                }
            }

            /// <summary>
            /// Subscribes to the wizard's connection events, so the page loads itself whenever a
            /// connection comes up.
            /// </summary>
            public SetupLanModel(SpeedNetModel parent)
            {
                this.parent = parent;
                this.parent.ConnectionStateChanged += Parent_ConnectionStateChanged;
            }

            /// <summary>
            /// On connect the load runs with any exception swallowed. The catch clears the busy
            /// indicator, which a failed load leaves switched on.
            /// </summary>
            async void Parent_ConnectionStateChanged(object sender, EventArgs e)
            {
                if (parent.IsConnected)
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
                    // On disconnect all fields are blanked inside ModifyValues, so ProcessChanges
                    // clears the dirty marks that the setters set. The chained assignment runs
                    // right to left, and each setter stores the empty string.
                    ModifyValues(() =>
                    {
                        CurrentIP = IP = SubnetMask = Standardgateway = DNS1 = DNS2 = MacAdr = "";
                        // Re-armed so that the first DHCP value after reconnecting counts as
                        // loaded state, not as an edit.
                        dhcpSetupHelper = true;
                    });

                }
                // Raised in both branches, because InputEnabled reads the parent's connection
                // state directly.
                FirePropertyChanged(nameof(InputEnabled));
            }

            public bool InputEnabled => parent.IsConnected;

            /// <summary>
            /// When disconnected, only the snapshot comparison runs. It finds no differences and
            /// just clears DidChangeValues.
            /// </summary>
            public async Task Load(CancellationToken cancellationToken)
            {
                await ModifyValues(async () =>
                {
                    if (parent.IsConnected)
                    {
                        IsActivityIndicatorActiv = true;
                        await LoadWithoutActivityIndicator(cancellationToken);
                        IsActivityIndicatorActiv = false;
                    }
                });
            }

            /// <summary>
            /// Reads the interface list first. On the first load that fills portNumber, which the
            /// IP settings request then uses. A missing DHCP element reads as "0" and the other
            /// missing elements as empty strings. LoadXml throws on a malformed reply.
            /// </summary>
            async Task LoadWithoutActivityIndicator(CancellationToken cancellationToken)
            {
                await setCurrentInterfaceValues(cancellationToken);

                var ipsettingsString = await parent.SCU.getIPSettings_AsTextAsync(portNumber, 10000, cancellationToken);
                var ipsettingsXml = new System.Xml.XmlDocument();
                ipsettingsXml.LoadXml(ipsettingsString);

                var dhcpSetting = ipsettingsXml.SelectSingleNode("ipsettings/dhcp")?.InnerText ?? "0";
                // Only "0" and "1" change DHCP. Any other text leaves the current value in place.
                if (dhcpSetting == "0")
                {
                    DHCP = false;
                }
                else if (dhcpSetting == "1")
                {
                    DHCP = true;
                }

                // Written to backing fields without notification. ModifyValues then raises the
                // events through ProcessChanges and leaves DidChangeValues false.
                ip = ipsettingsXml.SelectSingleNode("ipsettings/ipv4")?.InnerText ?? "";
                subnetMask = ipsettingsXml.SelectSingleNode("ipsettings/maskv4")?.InnerText ?? "";
                standardgateway = ipsettingsXml.SelectSingleNode("ipsettings/gatewayv4")?.InnerText ?? "";
                dns1 = ipsettingsXml.SelectSingleNode("ipsettings/dnsv4")?.InnerText ?? "";
                dns2 = ipsettingsXml.SelectSingleNode("ipsettings/dnsv4_2")?.InnerText ?? "";
            }

            /// <summary>
            /// Snapshot, run, compare. The modifier may write fields directly. ProcessChanges then
            /// notifies only the values that differ from the snapshot and treats the result as
            /// unedited state.
            /// </summary>
            async Task ModifyValues(Func<Task> modifier)
            {
                var last = LastValues();
                await modifier();
                ProcessChanges(last);
            }

            /// <summary>
            /// Synchronous twin for the disconnect handler, whose resets need no awaiting.
            /// </summary>
            void ModifyValues(Action modifier)
            {
                var last = LastValues();
                modifier();
                ProcessChanges(last);
            }

            (bool dhcp, string ip, string subnetMask, string standardgateway, string dns1, string dns2, string currentip) LastValues()
            {
                // MacAdr and isDHCPoff are not captured. MacAdr notifies through its own setter,
                // and isDHCPoff is raised together with DHCP.
                return (this.dhcp, this.ip, this.subnetMask, this.standardgateway, this.dns1, this.dns2, this.currentip);
            }

            /// <summary>
            /// Compares the snapshot with the current values one property at a time. Because it
            /// ends by clearing DidChangeValues, nothing done inside ModifyValues leaves the page
            /// dirty.
            /// </summary>
            void ProcessChanges((bool dhcp, string ip, string subnetMask, string standardgateway, string dns1, string dns2, string currentip) last)
            {
                if (last.dhcp != DHCP)
                {
                    FirePropertyChanged(nameof(DHCP));
                    FirePropertyChanged(nameof(isDHCPoff));
                }

                if (last.currentip != CurrentIP)
                {
                    FirePropertyChanged(nameof(CurrentIP));
                }

                if (last.ip != IP)
                {
                    FirePropertyChanged(nameof(IP));
                }

                if (last.subnetMask != SubnetMask)
                {
                    FirePropertyChanged(nameof(SubnetMask));
                }

                if (last.standardgateway != Standardgateway)
                {
                    FirePropertyChanged(nameof(Standardgateway));
                }

                if (last.dns1 != DNS1)
                {
                    FirePropertyChanged(nameof(DNS1));
                }

                if (last.dns2 != DNS2)
                {
                    FirePropertyChanged(nameof(DNS2));
                }

                DidChangeValues = false;
            }

            /// <summary>
            /// Returns true only after the device has received the settings. It returns false when
            /// disconnected, when the user declines the hint or when a field fails validation.
            /// Exceptions from device calls reach the caller.
            /// </summary>
            public async Task<bool> Save(CancellationToken cancellationToken)
            {
                if (parent.IsConnected)
                {
                    // When the app talks to the device over WLAN, the user must confirm first.
                    // Declining reloads the device values, which discards the edits, and keeps the
                    // user on this page.
                    if (parent.ActualConnectionState == ConnectionState.WLAN)
                    {
                        if (!await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.Information, AppResources.ArcSenseSetupHintWifiConnected, AppResources.ArcSenseSetupContinue, AppResources.Cancel))
                        {
                            await Load(cancellationToken);
                            IsActivityIndicatorActiv = false;
                            return false;
                        }
                    }

                    IsActivityIndicatorActiv = true;

                    // With DHCP on, no field is validated and the static fields are sent as they
                    // are.
                    if (!DHCP)
                    {
                        // IP address and subnet mask are required, while the gateway and both DNS
                        // servers may be empty. Each failure shows its own dialog, and checking
                        // stops at the first bad field.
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

                    // HtmlEncode escapes markup characters inside the hand-built XML. For example,
                    // a value a<b is sent as a&lt;b.
                    string dhcp;
                    if (DHCP)
                    {
                        dhcp = $"<dhcp>{WebUtility.HtmlEncode("1")}</dhcp>";
                    }
                    else
                    {
                        dhcp = $"<dhcp>{WebUtility.HtmlEncode("0")}</dhcp>";
                    }

                    string ipv4 = $"<ipv4>{WebUtility.HtmlEncode(IP)}</ipv4>";
                    string maskv4 = $"<maskv4>{WebUtility.HtmlEncode(SubnetMask)}</maskv4>";
                    string gatewayv4 = $"<gatewayv4>{WebUtility.HtmlEncode(Standardgateway)}</gatewayv4>";
                    // The metric element is always sent empty.
                    string metric = "<metric></metric>";
                    string dnsv4 = $"<dnsv4>{WebUtility.HtmlEncode(DNS1)}</dnsv4>";
                    string dnsv4_2 = $"<dnsv4_2>{WebUtility.HtmlEncode(DNS2)}</dnsv4_2>";

                    string xmlbytes = $"<ipsettings>{dhcp}{ipv4}{maskv4}{gatewayv4}{metric}{dnsv4}{dnsv4_2}</ipsettings>";

                    await parent.SCU.setIPSettingsAsync(portNumber, Encoding.UTF8.GetBytes(xmlbytes), 10000, cancellationToken);

                    // Polls the interface up to 10 times, 500 ms apart, until its address differs
                    // from the one shown, so CurrentIP follows the change. If the address stays
                    // the same, that is about five seconds of waiting.
                    await setCurrentInterfaceValues(cancellationToken, 10);

                    IsActivityIndicatorActiv = false;
                    DidChangeValues = false;
                    return true;
                }
                
                return false;
            }

            /// <summary>
            /// Reads the interface list and finds the element named Management. The name, IPv4, MAC
            /// and pn attribute lists come from the same Descendants sequence, so one index points
            /// to the same interface in each list. Any exception from the call, the parse or a
            /// missing attribute is swallowed, and earlier values stay in place.
            /// </summary>
            async Task setCurrentInterfaceValues(CancellationToken cancellationToken, int tryXRunsEach500Ms = 1)
            {
                System.Xml.Linq.XDocument xdc = new System.Xml.Linq.XDocument();

                var index = -1;
                try
                {
                    for (int i = 1; i <= tryXRunsEach500Ms; i++)
                    {
                        var getIPInterfacesAsText = await parent.SCU.getIPInterfaces_AsTextAsync(10000, cancellationToken);

                        xdc = System.Xml.Linq.XDocument.Parse(getIPInterfacesAsText);

                        var child_Attributes = xdc.Root.Descendants("interface").Select(e => e.Attribute("name")).ToList();

                        index = -1;
                        for (int kl = 0; kl < child_Attributes.Count; kl++)
                        {
                            if (child_Attributes[kl].Value == "Management")
                            {
                                index = kl;
                                break;
                            }
                        }

                        if (index != -1)
                        {
                            var child_Attrib_IpV4 = xdc.Root.Descendants("interface").Select(e => e.Attribute("IPv4")).ToList();

                            // Polling ends early only when a new address appears. With the default
                            // single run, an unchanged address still costs one 500 ms delay.
                            if (child_Attrib_IpV4[index] != null && child_Attrib_IpV4[index].Value != null && child_Attrib_IpV4[index].Value != CurrentIP)
                            {
                                CurrentIP = child_Attrib_IpV4[index].Value ?? "";
                                break;
                            }
                        }

                        await Task.Delay(500);
                    }

                    // Uses the document from the last run, so the MAC address and port come from
                    // the same reply as the address.
                    if(index != -1)
                    {
                        var child_Attrib_MAC = xdc.Root.Descendants("interface").Select(e => e.Attribute("MAC")).ToList();

                        if (child_Attrib_MAC[index] != null)
                        {
                            MacAdr = child_Attrib_MAC[index].Value ?? "";
                        }


                        // The port is parsed only once. A missing or non-numeric pn attribute
                        // throws, the outer catch absorbs it, and portNumber stays 0.
                        if (portNumber == 0)
                        {
                            var child_Attrib_port = xdc.Root.Descendants("interface").Select(e => e.Attribute("pn")).ToList();
                            portNumber = uint.Parse(child_Attrib_port[index].Value);
                        }

                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// For required addresses, empty or whitespace input fails and anything else goes
            /// through the dotted-quad check.
            /// </summary>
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
                if (ipString == "")
                {
                    return true;
                }

                string[] splitValues = ipString.Split('.');
                if (splitValues.Length != 4)
                {
                    return false;
                }

                byte tempForParsing;
                return splitValues.All(r => byte.TryParse(r, out tempForParsing));
            }

            private bool isRefreshing;
            public bool IsRefreshing
            {
                get => isRefreshing;
                set
                {
                    isRefreshing = value;
                    FirePropertyChanged();
                }
            }

            /// <summary>
            /// Each read of the property creates a new Command. It reloads without the busy
            /// indicator and without ModifyValues, so values written straight into fields do not
            /// notify bindings. It then clears IsRefreshing.
            /// </summary>
            public System.Windows.Input.ICommand RefreshCommand => new Command(async () =>
            {
                await LoadWithoutActivityIndicator(CancellationToken.None);
                IsRefreshing = false;
            });

            #region INotifyPropertyChanged implementation

            public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }

        /// <summary>
        /// Edits the device's location data: name, plant, hall, cell and one user item. It follows
        /// the LAN page's load, snapshot and save pattern, with the name required.
        /// </summary>
        public class SetupLocaleModel : INotifyPropertyChanged
        {
            readonly SpeedNetModel parent;

            bool didChangeLocValues;
            public bool DidChangeValues
            {
                get => didChangeLocValues;
                private set
                {
                    if (value != didChangeLocValues)
                    {
                        didChangeLocValues = value;
                        FirePropertyChanged();
                    }
                }
            }

            private bool isActivityIndicatorActiv;
            public bool IsActivityIndicatorActiv
            {
                get => isActivityIndicatorActiv;
                private set
                {
                    if (value != isActivityIndicatorActiv)
                    {
                        isActivityIndicatorActiv = value;
                        FirePropertyChanged();
                    }
                }
            }

            /// <summary>
            /// The name last read from the device, empty when the device has none. It raises no
            /// change event. The wizard reads it to force a save on the first step.
            /// </summary>
            string curNameOnArcSensor = "";
            public string CurNameOnArcSensor
            {
                get => curNameOnArcSensor;
                set
                {
                    curNameOnArcSensor = value;
                }
            }

            string name = "";
            /// <summary>
            /// Rejects null, and any real change marks the page dirty. Plant, Hall, Cell and
            /// UserItem1 below work the same way.
            /// </summary>
            public string Name
            {
                get => name;
                set
                {
                    if (name != value)
                    {
                        name = value ?? throw new ArgumentNullException(nameof(Name));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            string plant = "";
            public string Plant
            {
                get => plant;
                set
                {
                    if (plant != value)
                    {
                        plant = value ?? throw new ArgumentNullException(nameof(Plant));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            string hall = "";
            public string Hall
            {
                get => hall;
                set
                {
                    if (hall != value)
                    {
                        hall = value ?? throw new ArgumentNullException(nameof(Hall));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            string cell = "";
            public string Cell
            {
                get => cell;
                set
                {
                    if (cell != value)
                    {
                        cell = value ?? throw new ArgumentNullException(nameof(Cell));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            string userItem1 = "";
            public string UserItem1
            {
                get => userItem1;
                set
                {
                    if (userItem1 != value)
                    {
                        userItem1 = value ?? throw new ArgumentNullException(nameof(UserItem1));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            public SetupLocaleModel(SpeedNetModel parent)
            {
                this.parent = parent;
                this.parent.ConnectionStateChanged += Parent_ConnectionStateChanged;
            }

            async void Parent_ConnectionStateChanged(object sender, EventArgs e)
            {
                if (parent.IsConnected)
                {
                    try
                    {
                        await Load(CancellationToken.None);
                    }
                    catch (Exception)
                    { }
                }
                else
                {
                    // Blanked inside ModifyValues, so the dirty marks set by the setters are
                    // cleared again.
                    ModifyValues(() =>
                    {
                        Name = Plant = Hall = Cell = UserItem1 = "";
                    });

                }
                FirePropertyChanged(nameof(InputEnabled));
            }

            public bool InputEnabled => parent.IsConnected;

            public async Task Load(CancellationToken cancellationToken)
            {
               await ModifyValues(async () =>
                {
                    if (parent.IsConnected)
                    {
                        IsActivityIndicatorActiv = true;
                        await LoadWithoutActivityIndicator(cancellationToken);
                        IsActivityIndicatorActiv = false;
                    }
                    
                });
            }
            
            /// <summary>
            /// When the device has no name, Name takes the parent's MachineID through its setter.
            /// Otherwise the device name goes straight into the field. In both cases ProcessChanges
            /// in Load notifies and clears the dirty flag. Missing elements read as empty strings.
            /// </summary>
            async Task LoadWithoutActivityIndicator(CancellationToken cancellationToken)
            {
                var locationDataString = await parent.SCU.getLocationData_AsTextAsync(10000, cancellationToken);

                var locationXml = new System.Xml.XmlDocument();
                locationXml.LoadXml(locationDataString);

                CurNameOnArcSensor = locationXml.SelectSingleNode("location/name")?.InnerText ?? "";
                if (string.IsNullOrEmpty(CurNameOnArcSensor))
                {
                    Name = parent.MachineID;
                }
                else
                {
                    name = CurNameOnArcSensor;
                }

                plant = locationXml.SelectSingleNode("location/plant")?.InnerText ?? "";
                hall = locationXml.SelectSingleNode("location/hall")?.InnerText ?? "";
                cell = locationXml.SelectSingleNode("location/cell")?.InnerText ?? "";
                userItem1 = locationXml.SelectSingleNode("location/useritem1")?.InnerText ?? "";
            }

            async Task ModifyValues(Func<Task> modifier)
            {
                var last = LastValues();
                await modifier();
                ProcessChanges(last);
            }

            void ModifyValues(Action modifier)
            {
                var last = LastValues();
                modifier();
                ProcessChanges(last);
            }

            (string name, string plant, string hall, string cell, string userItem1) LastValues()
            {
                return (this.name, this.plant, this.hall, this.cell, this.userItem1);
            }

            /// <summary>
            /// Compares name, plant, hall, cell and userItem1 with the snapshot, then clears
            /// DidChangeValues.
            /// </summary>
            void ProcessChanges((string name, string plant, string hall, string cell, string userItem1) last)
            {
                if (last.name != Name)
                {
                    FirePropertyChanged(nameof(Name));
                }

                if (last.plant != Plant)
                {
                    FirePropertyChanged(nameof(Plant));
                }

                if (last.hall != Hall)
                {
                    FirePropertyChanged(nameof(Hall));
                }

                if (last.cell != Cell)
                {
                    FirePropertyChanged(nameof(Cell));
                }

                if (last.userItem1 != UserItem1)
                {
                    FirePropertyChanged(nameof(UserItem1));
                }

                DidChangeValues = false;
            }

            /// <summary>
            /// Requires a non-blank name. It then sends all five fields HTML-encoded in one
            /// location element, for example &lt;location&gt;&lt;name&gt;Line
            /// A&lt;/name&gt;&lt;plant&gt;&lt;/plant&gt;...&lt;/location&gt;. It returns false when
            /// disconnected or when the name is blank.
            /// </summary>
            public async Task<bool> Save(CancellationToken cancellationToken)
            {
                if (parent.IsConnected)
                {
                    IsActivityIndicatorActiv = true;
                    if (string.IsNullOrWhiteSpace(Name))
                    {
                        await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupLocaleNoName, AppResources.Ok);
                        IsActivityIndicatorActiv = false;
                        return false;
                    }

                    string name = $"<name>{WebUtility.HtmlEncode(Name)}</name>";
                    string plant = $"<plant>{WebUtility.HtmlEncode(Plant)}</plant>";
                    string hall = $"<hall>{WebUtility.HtmlEncode(Hall)}</hall>";
                    string cell = $"<cell>{WebUtility.HtmlEncode(Cell)}</cell>";
                    string userItem1 = $"<useritem1>{WebUtility.HtmlEncode(UserItem1)}</useritem1>";

                    string xmlbytes = $"<location>{name}{plant}{hall}{cell}{userItem1}</location>";

                    await parent.SCU.setLocationDataAsync(Encoding.UTF8.GetBytes(xmlbytes), 10000, cancellationToken);

                    IsActivityIndicatorActiv = false;
                    DidChangeValues = false;
                    return true;
                }
                
                return false;
            }

            private bool isRefreshing;
            public bool IsRefreshing
            {
                get => isRefreshing;
                set
                {
                    isRefreshing = value;
                    FirePropertyChanged();
                }
            }

            /// <summary>
            /// Reloads straight into fields without the busy indicator. Only a Name taken from
            /// MachineID goes through a notifying setter.
            /// </summary>
            public System.Windows.Input.ICommand RefreshCommand => new Command(async () =>
            {
                await LoadWithoutActivityIndicator(CancellationToken.None);
                IsRefreshing = false;
            });

            #region INotifyPropertyChanged implementation

            public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }

        /// <summary>
        /// Edits a resistance value stored on the device. The page shows the device value
        /// multiplied by 1000, and Save divides by 1000 again before sending.
        /// </summary>
        public class SetupRCompensationModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Display text of the device value times 1000. It is null until a load succeeds.
            /// </summary>
            private string resistance;
            public readonly SpeedNetModel parent;

            private bool didChangeLocValues;
            public bool DidChangeValues
            {
                get => didChangeLocValues;
                private set
                {
                    if (value != didChangeLocValues)
                    {
                        didChangeLocValues = value;
                        FirePropertyChanged();
                    }
                }
            }
            private bool isActivityIndicatorActiv;
            public bool IsActivityIndicatorActiv
            {
                get => isActivityIndicatorActiv;
                private set
                {
                    if (value != isActivityIndicatorActiv)
                    {
                        isActivityIndicatorActiv = value;
                        FirePropertyChanged();
                    }
                }
            }

            public SetupRCompensationModel(SpeedNetModel parent)
            {
                this.parent = parent;
                this.parent.ConnectionStateChanged += Parent_ConnectionStateChanged;
            }

            async void Parent_ConnectionStateChanged(object sender, EventArgs e)
            {
                if (parent.IsConnected)
                {
                    try
                    {
                        await Load(CancellationToken.None);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // On disconnect the value is blanked through the setter, and ProcessChanges
                    // then clears the dirty mark.
                    ModifyValues(() =>
                    {
                        Resistance = "";
                    });
                }
                FirePropertyChanged(nameof(InputEnabled));
            }

            public bool InputEnabled => parent.IsConnected;

            public async Task Load(CancellationToken cancellationToken)
            {
                await ModifyValues(async () =>
                {
                    if (parent.IsConnected)
                    {
                        IsActivityIndicatorActiv = true;
                        await LoadWithoutActivityIndicator(cancellationToken);
                        IsActivityIndicatorActiv = false;
                    }
                });
            }

            /// <summary>
            /// Expects a reply whose text is "Success", a space and a number with an f suffix.
            /// Anything else leaves the field unchanged. For example, "Success 0.5f" gives "0.5",
            /// which is parsed with the invariant culture to 0.5, rounded to five decimals,
            /// multiplied by 1000 and stored as "500".
            /// </summary>
            async Task LoadWithoutActivityIndicator(CancellationToken cancellationToken)
            {
                var curResistance = await parent.SCU.get_set_rAsync(cancellationToken);

                var responseParts = (curResistance?.ToString() ?? "").Split(' ');
                if (responseParts.Length >= 2 && responseParts[0] == "Success")
                {
                    var rStr = responseParts[1].Replace("f", "");
                    var rValue = Math.Round(float.Parse(rStr, System.Globalization.CultureInfo.InvariantCulture), 5);

                    // ToString uses the current culture, so a fractional result may show a comma
                    // as its decimal separator.
                    resistance = (rValue * 1000).ToString();
                }
            }

            async Task ModifyValues(Func<Task> modifier)
            {
                var last = LastValues();
                await modifier();
                ProcessChanges(last);
            }

            void ModifyValues(Action modifier)
            {
                var last = LastValues();
                modifier();
                ProcessChanges(last);
            }

            (string resistance, string t) LastValues()
            {
                // Only the resistance takes part in change detection. The second element is always
                // an empty string.
                return (resistance, "");
            }

            /// <summary>
            /// Notifies Resistance when a load changed it, then clears DidChangeValues.
            /// </summary>
            void ProcessChanges((string resistance, string t) last)
            {
                if (last.resistance != Resistance)
                {
                    FirePropertyChanged(nameof(Resistance));
                }
                DidChangeValues = false;
            }

            /// <summary>
            /// Commas become dots before parsing, so "12,5" reads as 12.5 and "1,000" reads as 1.0,
            /// not a thousand. Text that cannot be parsed returns false without a dialog.
            /// </summary>
            public async Task<bool> Save(CancellationToken cancellationToken)
            {
                if (parent.IsConnected)
                {
                    IsActivityIndicatorActiv = true;

                    if (!float.TryParse((Resistance ?? "").Replace(",", "."), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out float resistanceValue))
                    {
                        IsActivityIndicatorActiv = false;
                        return false;
                    }

                    // Divides the page value by 1000 and sends the four bytes of a float in the
                    // platform's byte order. For example, "500" becomes 0.5f. The reload
                    // afterwards shows what the device now reports.
                    byte[] byteArray = BitConverter.GetBytes(resistanceValue / 1000.0f);
                    await parent.SCU.setResistanceAsync(byteArray, 10000, cancellationToken);
                    // Load also clears DidChangeValues through ProcessChanges and switches the
                    // busy indicator off, so the next two lines only confirm that state.
                    await Load(cancellationToken);

                    IsActivityIndicatorActiv = false;
                    DidChangeValues = false;
                    return true;
                }
                
                return false;
            }

            /// <summary>
            /// Unlike the text fields on the other pages, this accepts null. Save treats null as
            /// empty text, which fails to parse.
            /// </summary>
            public string Resistance
            {
                get => resistance;
                set
                {
                    if (resistance != value)
                    {
                        resistance = value;

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            private bool isRefreshing;
            public bool IsRefreshing
            {
                get => isRefreshing;
                set
                {
                    isRefreshing = value;
                    FirePropertyChanged();
                }
            }

            /// <summary>
            /// Reloads the value straight into the field, so bindings are not notified of it.
            /// </summary>
            public System.Windows.Input.ICommand RefreshCommand => new Command(async () =>
            {
                await LoadWithoutActivityIndicator(CancellationToken.None);
                IsRefreshing = false;
            });

            #region INotifyPropertyChanged implementation

            public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }

        /// <summary>
        /// Edits the device clock: date, hour and minute, NTP use and server, and time zone. When
        /// the device reports a new installation, loading replaces the date, time and zone with the
        /// phone's own.
        /// </summary>
        public class SetupTimeModel : INotifyPropertyChanged
        {
            readonly SpeedNetModel parent;

            bool didChangeLocValues;
            public bool DidChangeValues
            {
                get => didChangeLocValues;
                private set
                {
                    if (value != didChangeLocValues)
                    {
                        didChangeLocValues = value;
                        FirePropertyChanged();
                    }
                }
            }
            private bool isActivityIndicatorActiv;
            public bool IsActivityIndicatorActiv
            {
                get => isActivityIndicatorActiv;
                private set
                {
                    if (value != isActivityIndicatorActiv)
                    {
                        isActivityIndicatorActiv = value;
                        FirePropertyChanged();
                    }
                }
            }

            /// <summary>
            /// Placeholder shown while no device data is loaded. Save rejects any date before its
            /// cutoff, and this placeholder falls before it.
            /// </summary>
            private DateTime date = new DateTime(1900, 01, 01);
            /// <summary>
            /// The first real change after construction or a disconnect counts as loaded data
            /// (dateSetupHelper) and does not mark the page dirty. Later changes do.
            /// </summary>
            public DateTime Date
            {
                get => date;
                set
                {
                    if (date != value)
                    {
                        date = value;

                        if (dateSetupHelper)
                        {
                            dateSetupHelper = false;
                        }
                        else
                        {
                            DidChangeValues = true;
                        }
                        FirePropertyChanged();
                    }
                }
            }
            bool dateSetupHelper = true;

            private TimeSpan time = new TimeSpan(0, 0, 0);
            /// <summary>
            /// Follows the same helper rule as Date. Save sends only hours and minutes, so seconds
            /// are dropped.
            /// </summary>
            public TimeSpan Time
            {
                get => time;
                set
                {
                    if (time != value)
                    {
                        time = value;
                        if (timeSetupHelper)
                        {
                            timeSetupHelper = false;
                        }
                        else
                        {
                            DidChangeValues = true;
                        }
                        FirePropertyChanged();
                    }
                }
            }
            bool timeSetupHelper = true;

            private bool ntp;
            /// <summary>
            /// While ntpSetupHelper is set, the setter runs even for an unchanged value, so the
            /// loaded value also updates isNTPoff. Later changes mark the page dirty.
            /// </summary>
            public bool NTP
            {
                get => ntp;
                set
                {
                    if (ntp != value || ntpSetupHelper)
                    {
                        ntp = value;
                        isNTPoff = !ntp;
                        if (ntpSetupHelper)
                        {
                            ntpSetupHelper = false;
                        }
                        else
                        {
                            DidChangeValues = true;
                        }
                        FirePropertyChanged();
                    }
                }
            }
            bool ntpSetupHelper = true;

            /// <summary>
            /// Inverse of NTP for bindings. Both start false until the first NTP assignment brings
            /// them into line.
            /// </summary>
            private bool ntpoff;
            public bool isNTPoff
            {
                get => ntpoff;
                set
                {
                    ntpoff = value;
                    FirePropertyChanged();
                }
            }

            string ntpServerURL = "";
            /// <summary>
            /// A change through this setter marks the page dirty. Loading writes the backing field
            /// directly instead.
            /// </summary>
            public string NTPServerURL
            {
                get => ntpServerURL;
                set
                {
                    if (ntpServerURL != value)
                    {
                        ntpServerURL = value;

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            /// <summary>
            /// Zone names offered for selection, filled from the device on each load.
            /// </summary>
            List<string> timezoneList = new List<string>();
            public List<string> TimezoneList
            {
                get => timezoneList;
                set
                {
                    timezoneList = value;
                    FirePropertyChanged();
                }
            }

            string selectedTimeZone = "";
            /// <summary>
            /// Follows the same first-assignment rule as NTP, controlled by timezoneHelper.
            /// </summary>
            public string SelectedTimeZone
            {
                get => selectedTimeZone;
                set
                {
                    if (selectedTimeZone != value || timezoneHelper)
                    {
                        selectedTimeZone = value;
                        if (timezoneHelper)
                        {
                            timezoneHelper = false;
                        }
                        else
                        {
                            DidChangeValues = true;
                        }
                        FirePropertyChanged();
                    }
                }
            }
            bool timezoneHelper = true;

            public SetupTimeModel(SpeedNetModel parent)
            {
                this.parent = parent;
                this.parent.ConnectionStateChanged += Parent_ConnectionStateChanged;
            }

            async void Parent_ConnectionStateChanged(object sender, EventArgs e)
            {
                if (parent.IsConnected)
                {
                    try
                    {
                        await Load(CancellationToken.None);
                    }
                    catch (Exception)
                    { }
                }
                else
                {
                    // On disconnect, resets the date, NTP server and time inside ModifyValues,
                    // then re-arms the date, time and zone helpers so the next load is not taken
                    // as an edit.
                    ModifyValues(() =>
                    {
                        Date = new DateTime(1900, 01, 01);
                        NTPServerURL = "";
                        Time = new TimeSpan(0, 0, 0);
                        dateSetupHelper = timeSetupHelper = timezoneHelper = true;
                    });
                }

                FirePropertyChanged(nameof(InputEnabled));
            }

            public bool InputEnabled { get => parent.IsConnected; }

            public async Task Load(CancellationToken cancellationToken)
            {
                await ModifyValues(async () =>
                {
                    if (parent.IsConnected)
                    {
                        IsActivityIndicatorActiv = true;
                        await LoadWithoutActivityIndicator(cancellationToken);
                        IsActivityIndicatorActiv = false;
                    }
                });
            }

            /// <summary>
            /// A missing day, month or year falls back to the placeholder's parts, and a missing
            /// hour or minute to 0. int.Parse and the DateTime and TimeSpan constructors throw on
            /// values they cannot use.
            /// </summary>
            async Task LoadWithoutActivityIndicator(CancellationToken cancellationToken)
            {
                var timesettingsAsText = await parent.SCU.getTimeSettings_AsTextAsync(10000, cancellationToken);

                var timesettingsXml = new System.Xml.XmlDocument();
                timesettingsXml.LoadXml(timesettingsAsText);

                var day = timesettingsXml.SelectSingleNode("timesettings/day")?.InnerText ?? "1";
                var month = timesettingsXml.SelectSingleNode("timesettings/month")?.InnerText ?? "1";
                var year = timesettingsXml.SelectSingleNode("timesettings/year")?.InnerText ?? "1900";

                Date = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));

                // Only "0" and "1" change NTP.
                var ntpSetting = timesettingsXml.SelectSingleNode("timesettings/usentp")?.InnerText ?? "0";
                if (ntpSetting == "0")
                {
                    NTP = false;
                }
                else if (ntpSetting == "1")
                {
                    NTP = true;
                }

                ntpServerURL = timesettingsXml.SelectSingleNode("timesettings/ntpserveraddress")?.InnerText ?? "";

                var hour = timesettingsXml.SelectSingleNode("timesettings/hour")?.InnerText ?? "0";
                var minute = timesettingsXml.SelectSingleNode("timesettings/minute")?.InnerText ?? "0";

                Time = new TimeSpan(int.Parse(hour), int.Parse(minute), 0);

                // The zone list comes from a second request. Its n attributes, without duplicates,
                // fill TimezoneList, and the device's zone is selected only when it appears in
                // that list.
                var zoneList = await parent.SCU.timezones_AsTextAsync(10000, cancellationToken);
                var xdc = System.Xml.Linq.XDocument.Parse(zoneList);
                TimezoneList = xdc.Descendants("zone").Select(element => element.Attribute("n").Value).Distinct().ToList();

                var timezone = timesettingsXml.SelectSingleNode("timesettings/timezone")?.InnerText ?? "";
                if (timezone != "" && TimezoneList.Contains(timezone))
                {
                    SelectedTimeZone = timezone;
                }

                // For a new installation, the phone's date, time and zone replace the loaded ones.
                // Those setters mark the page dirty, but the surrounding ModifyValues clears the
                // flag when Load finishes.
                if (await IsInstallationStatusIncompleteAsync())
                {
                    SetDefaultValuesFromSmartphone();
                }
            }

            /// <summary>
            /// Uses the phone's local clock. The zone is taken only when TimeZoneInfo.Local.Id
            /// exactly matches an entry in the device's list.
            /// </summary>
            void SetDefaultValuesFromSmartphone()
            {
                var now = DateTime.Now;

                Date = new DateTime(now.Year, now.Month, now.Day);
                Time = new TimeSpan(now.Hour, now.Minute, now.Second);

                var localTimezoneInfo = TimeZoneInfo.Local;
                if (TimezoneList.Contains(localTimezoneInfo.Id))
                {
                    SelectedTimeZone = localTimezoneInfo.Id;
                }
            }

            /// <summary>
            /// Sends a GET over HTTPS to getInstallationStatus.cgi on the device endpoint. A body
            /// of exactly "0" means a new installation. Errors are logged and reported as false, so
            /// loading keeps the device's values.
            /// </summary>
            async Task<bool> IsInstallationStatusIncompleteAsync()
            {
                MachineServices machineServices;

                if (parent.ActualConnectionState == ConnectionState.LAN)
                    machineServices = MachineServices.LAN;
                else
                    machineServices = MachineServices.WLAN;

                using (parent.MachineConnection.GetTCPEndPoint(MachineConnection.DefaultHTTPSPort, out IPEndPoint localAddress, machineServices, System.Threading.CancellationToken.None))
                {
                   using (var httpClient = MCUHttpClient.NewHttpClient())
                   {
                        try
                        {
                            var url = new Uri($"https://{localAddress.Address}:{localAddress.Port}/getInstallationStatus.cgi");
                            var responseMessage = await httpClient.GetAsync(url, CancellationToken.None);
                            var result = await responseMessage.Content.ReadAsStringAsync();

                            //0 -> new installation
                            return result == "0";
                        }
                        catch (Exception e)
                        {
                            MCUDebug.WriteLine($"Error while getInstallationStatus:{e}");
                            return false;
                        }
                    }
                    
                }
            }

            async Task ModifyValues(Func<Task> modifier)
            {
                var last = LastValues();
                await modifier();
                ProcessChanges(last);
            }

            void ModifyValues(Action modifier)
            {
                var last = LastValues();
                modifier();
                ProcessChanges(last);
            }

            (DateTime date, string ntpServerURL, TimeSpan time) LastValues()
            {
                return (this.date, this.ntpServerURL, this.time);
            }

            /// <summary>
            /// NTP and the time zone are not in the snapshot, because their setters notify for
            /// themselves.
            /// </summary>
            void ProcessChanges((DateTime date, string ntpServerURL, TimeSpan time) last)
            {
                if (last.date != Date)
                {
                    FirePropertyChanged(nameof(Date));
                }

                if (last.ntpServerURL != NTPServerURL)
                {
                    FirePropertyChanged(nameof(NTPServerURL));
                }

                if (last.time != Time)
                {
                    FirePropertyChanged(nameof(Time));
                }

                DidChangeValues = false;
            }

            /// <summary>
            /// Validates in order: with NTP on, a server address is required, and the date must not
            /// be before the fixed cutoff. The XML then carries year, month, day, hour, minute,
            /// usentp, server and zone, without zero padding, so 5:07 is sent as
            /// &lt;hour&gt;5&lt;/hour&gt;&lt;minute&gt;7&lt;/minute&gt;.
            /// </summary>
            public async Task<bool> Save(CancellationToken cancellationToken)
            {
                if (parent.IsConnected)
                {
                    IsActivityIndicatorActiv = true;
                    if (NTP && string.IsNullOrEmpty(NTPServerURL))
                    {
                        await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoNtpURL, AppResources.Ok);
                        IsActivityIndicatorActiv = false;
                        return false;
                    }

                    if (Date < new DateTime(2020, 07, 01))
                    {
                        await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupInvalideDate, AppResources.Ok);
                        IsActivityIndicatorActiv = false;
                        return false;
                    }

                    string year = $"<year>{WebUtility.HtmlEncode(Date.Year.ToString())}</year>";
                    string month = $"<month>{WebUtility.HtmlEncode(Date.Month.ToString())}</month>";
                    string day = $"<day>{WebUtility.HtmlEncode(Date.Day.ToString())}</day>";
                    string hour = $"<hour>{WebUtility.HtmlEncode(Time.Hours.ToString())}</hour>";
                    string minute = $"<minute>{WebUtility.HtmlEncode(Time.Minutes.ToString())}</minute>";

                    string usentp;
                    if (NTP)
                    {
                        usentp = $"<usentp>{WebUtility.HtmlEncode("1")}</usentp>";
                    }
                    else
                    {
                        usentp = $"<usentp>{WebUtility.HtmlEncode("0")}</usentp>";
                    }

                    // Uses the backing field, which always holds the same value as NTPServerURL.
                    string ntpserveraddress = $"<ntpserveraddress>{WebUtility.HtmlEncode(ntpServerURL)}</ntpserveraddress>";
                    string timezone = $"<timezone>{WebUtility.HtmlEncode(SelectedTimeZone)}</timezone>";

                    string xmlbytes = $"<timesettings>{year}{month}{day}{hour}{minute}{usentp}{ntpserveraddress}{timezone}</timesettings>";

                    await parent.SCU.setTimeSettingsAsync(Encoding.UTF8.GetBytes(xmlbytes), 10000, cancellationToken);

                    IsActivityIndicatorActiv = false;
                    DidChangeValues = false;
                    return true;
                }
                
                return false;
            }



            private bool isRefreshing;
            public bool IsRefreshing
            {
                get => isRefreshing;
                set
                {
                    isRefreshing = value;
                    FirePropertyChanged();
                }
            }

            /// <summary>
            /// Reloads without ModifyValues. Values assigned through setters notify, and the NTP
            /// server field does not.
            /// </summary>
            public System.Windows.Input.ICommand RefreshCommand => new Command(async () =>
            {
                await LoadWithoutActivityIndicator(CancellationToken.None);
                IsRefreshing = false;
            });

            #region INotifyPropertyChanged implementation

            public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }

        /// <summary>
        /// Edits the wire diameter, chosen from eight fixed sizes shown as buttons, and a free-text
        /// wire type. It keeps the last ten distinct wire types typed in the app's persisted
        /// properties.
        /// </summary>
        public class SetupWireTypeModel : INotifyPropertyChanged
        {
            readonly SpeedNetModel parent;

            bool didChangeLocValues;
            public bool DidChangeValues
            {
                get => didChangeLocValues;
                private set
                {
                    if (value != didChangeLocValues)
                    {
                        didChangeLocValues = value;
                        FirePropertyChanged();
                    }
                }
            }
            private bool isActivityIndicatorActiv;
            public bool IsActivityIndicatorActiv
            {
                get => isActivityIndicatorActiv;
                private set
                {
                    if (value != isActivityIndicatorActiv)
                    {
                        isActivityIndicatorActiv = value;
                        FirePropertyChanged();
                    }
                }
            }

            /// <summary>
            /// Recent wire types, newest first. The constructor loads them once from stored JSON,
            /// and Save rewrites them.
            /// </summary>
            List<string> lastWireInputs;
            public List<string> LastWireInputs
            {
                get => lastWireInputs;
                private set
                {
                    if (value != lastWireInputs)
                    {
                        lastWireInputs = value;
                        FirePropertyChanged();
                    }
                }
            }

            /// <summary>
            /// Maximum length of the recent list. Save trims anything beyond it.
            /// </summary>
            int maxLastEntrys = 10;

            /// <summary>
            /// The selectable diameters. A position in this list is both the CurrentIndex value and
            /// the number of the ButtonColor property that highlights it.
            /// </summary>
            List<string> wiresMetrisch = new List<string> { "0.8", "0.9", "1.0", "1.2", "1.4", "1.6", "2.0", "2.4" };

            /// <summary>
            /// Rejects null, and a real change marks the page dirty.
            /// </summary>
            string wireType = "";
            public string WireType
            {
                get => wireType;
                set
                {
                    if (wireType != value)
                    {
                        wireType = value ?? throw new ArgumentNullException(nameof(WireType));

                        DidChangeValues = true;
                        FirePropertyChanged();
                    }
                }
            }

            private bool isRefreshing;
            public bool IsRefreshing
            {
                get => isRefreshing;
                set
                {
                    isRefreshing = value;
                    FirePropertyChanged();
                }
            }

            int currentIndex = -1;
            /// <summary>
            /// A real change repaints all eight buttons and marks the page dirty. PropertyChanged
            /// is raised on every assignment, even when the index is the same. An index outside
            /// 0..7, such as -1, leaves every button in the unselected colour.
            /// </summary>
            public int CurrentIndex
            {
                get => currentIndex;
                set
                {
                    if (currentIndex != value)
                    {
                        SetAllButtonsGrey();
                        currentIndex = value;
                        SetCurrentButtonBlack();

                        DidChangeValues = true;
                    }

                    FirePropertyChanged();
                }
            }

            /// <summary>
            /// Each of the eight button colours starts in the same unselected colour and notifies
            /// only on a real change.
            /// </summary>
            private Color buttonColor0 = Color.FromHex("#a7aba9");
            public Color ButtonColor0
            {
                get => buttonColor0;
                set
                {
                    if (buttonColor0 != value)
                    {
                        buttonColor0 = value;
                        FirePropertyChanged();
                    }
                }
            }
            private Color buttonColor1 = Color.FromHex("#a7aba9");
            public Color ButtonColor1
            {
                get => buttonColor1;
                set
                {
                    if (buttonColor1 != value)
                    {
                        buttonColor1 = value;
                        FirePropertyChanged();
                    }
                }
            }
            private Color buttonColor2 = Color.FromHex("#a7aba9");
            public Color ButtonColor2
            {
                get => buttonColor2;
                set
                {
                    if (buttonColor2 != value)
                    {
                        buttonColor2 = value;
                        FirePropertyChanged();
                    }
                }
            }
            private Color buttonColor3 = Color.FromHex("#a7aba9");
            public Color ButtonColor3
            {
                get => buttonColor3;
                set
                {
                    if (buttonColor3 != value)
                    {
                        buttonColor3 = value;
                        FirePropertyChanged();
                    }
                }
            }
            private Color buttonColor4 = Color.FromHex("#a7aba9");
            public Color ButtonColor4
            {
                get => buttonColor4;
                set
                {
                    if (buttonColor4 != value)
                    {
                        buttonColor4 = value;
                        FirePropertyChanged();
                    }
                }
            }
            private Color buttonColor5 = Color.FromHex("#a7aba9");

            public Color ButtonColor5
            {
                get => buttonColor5;
                set
                {
                    if (buttonColor5 != value)
                    {
                        buttonColor5 = value;
                        FirePropertyChanged();
                    }
                }
            }
            private Color buttonColor6 = Color.FromHex("#a7aba9");
            public Color ButtonColor6
            {
                get => buttonColor6;
                set
                {
                    if (buttonColor6 != value)
                    {
                        buttonColor6 = value;
                        FirePropertyChanged();
                    }
                }
            }
            private Color buttonColor7 = Color.FromHex("#a7aba9");
            public Color ButtonColor7
            {
                get => buttonColor7;
                set
                {
                    if (buttonColor7 != value)
                    {
                        buttonColor7 = value;
                        FirePropertyChanged();
                    }
                }
            }

            /// <summary>
            /// Resets all eight buttons to the unselected colour before SetCurrentButtonBlack
            /// highlights one.
            /// </summary>
            void SetAllButtonsGrey()
            {
                ButtonColor0 = Color.FromHex("#a7aba9");
                ButtonColor1 = Color.FromHex("#a7aba9");
                ButtonColor2 = Color.FromHex("#a7aba9");
                ButtonColor3 = Color.FromHex("#a7aba9");
                ButtonColor4 = Color.FromHex("#a7aba9");
                ButtonColor5 = Color.FromHex("#a7aba9");
                ButtonColor6 = Color.FromHex("#a7aba9");
                ButtonColor7 = Color.FromHex("#a7aba9");
            }

            /// <summary>
            /// Gives the selected colour only to the button that matches CurrentIndex. Other
            /// indices match no case.
            /// </summary>
            void SetCurrentButtonBlack()
            {
                switch (CurrentIndex)
                {
                    case 0: ButtonColor0 = Color.FromHex("#4B4B4D"); break;
                    case 1: ButtonColor1 = Color.FromHex("#4B4B4D"); break;
                    case 2: ButtonColor2 = Color.FromHex("#4B4B4D"); break;
                    case 3: ButtonColor3 = Color.FromHex("#4B4B4D"); break;
                    case 4: ButtonColor4 = Color.FromHex("#4B4B4D"); break;
                    case 5: ButtonColor5 = Color.FromHex("#4B4B4D"); break;
                    case 6: ButtonColor6 = Color.FromHex("#4B4B4D"); break;
                    case 7: ButtonColor7 = Color.FromHex("#4B4B4D"); break;
                
                }
            }


            public SetupWireTypeModel(SpeedNetModel parent)
            {
                this.parent = parent;
                this.parent.ConnectionStateChanged += Parent_ConnectionStateChanged;
                
                // Reads the JSON string stored under ArcSensorLastWireTypes when the model is
                // created.
                LastWireInputs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(Xamarin.Forms.Application.Current.Properties["ArcSensorLastWireTypes"] as string);
            }

            async void Parent_ConnectionStateChanged(object sender, EventArgs e)
            {
                if (parent.IsConnected)
                {
                    try
                    {
                        await Load(CancellationToken.None);
                    }
                    catch (Exception)
                    { }
                    
                }
                else
                {
                    // On disconnect, selects the first button and clears the type. ProcessChanges
                    // then clears the dirty mark these setters set.
                    ModifyValues(() =>
                    {
                        CurrentIndex = 0;
                        WireType = "";
                    });
                }

                FirePropertyChanged(nameof(InputEnabled));
            }

            public bool InputEnabled => parent.IsConnected;

            public async Task Load(CancellationToken cancellationToken)
            {
                await ModifyValues(async () =>
                {
                    if (parent.IsConnected)
                    {
                        IsActivityIndicatorActiv = true;
                        await LoadWithoutActivityIndicator(cancellationToken);
                        IsActivityIndicatorActiv = false;
                    }
                });
            }

            /// <summary>
            /// Formats the diameter with one decimal, swaps a comma for a dot, and looks it up in
            /// the list. For example, 1.2 gives "1.2" and CurrentIndex 3. A diameter not in the
            /// list, such as 1.1, leaves the selection unchanged. The wire type text is written
            /// straight into its field.
            /// </summary>
            async Task LoadWithoutActivityIndicator(CancellationToken cancellationToken)
            {
                var wiresChosenFloat = await parent.SCU.get_wirediameterAsync(10000, cancellationToken);
                string wiresChosen = ((float)wiresChosenFloat.Value).ToString("0.0").Replace(",", ".");
                if (wiresMetrisch.Contains(wiresChosen))
                {
                    CurrentIndex = wiresMetrisch.IndexOf(wiresChosen);
                }

                wireType = await parent.SCU.wiretype_AsTextAsync(10000, cancellationToken);
            }

            async Task ModifyValues(Func<Task> modifier)
            {
                var last = LastValues();
                await modifier();
                ProcessChanges(last);
            }

            void ModifyValues(Action modifier)
            {
                var last = LastValues();
                modifier();
                ProcessChanges(last);
            }

            (int currentIndex, string wireType) LastValues()
            {
                return (this.currentIndex, this.wireType);
            }

            /// <summary>
            /// Compares the index and the wire type with the snapshot, then clears DidChangeValues.
            /// </summary>
            void ProcessChanges((int currentIndex, string wireType) last)
            {
                if (last.currentIndex != CurrentIndex)
                {
                    FirePropertyChanged(nameof(CurrentIndex));
                }

                if (last.wireType != WireType)
                {
                    FirePropertyChanged(nameof(WireType));
                }

                DidChangeValues = false;
            }

            /// <summary>
            /// Updates the recent list first when the wire type is new. It then sends the diameter
            /// if a valid button is selected, and the type as UTF-8 text. It returns false only
            /// when disconnected.
            /// </summary>
            public async Task<bool> Save(CancellationToken cancellationToken)
            {
                if (parent.IsConnected)
                {
                    IsActivityIndicatorActiv = true;

                    // A new entry goes to the front. With ten already stored, inserting makes
                    // eleven and RemoveRange(10, 1) drops the oldest. An existing entry keeps its
                    // position. The list is persisted before the device calls.
                    if (! lastWireInputs.Contains(WireType))
                    {
                        lastWireInputs.Insert(0, WireType);
                        if (lastWireInputs.Count > maxLastEntrys)
                            lastWireInputs.RemoveRange(maxLastEntrys, lastWireInputs.Count - maxLastEntrys);
                        Xamarin.Forms.Application.Current.Properties["ArcSensorLastWireTypes"] = Newtonsoft.Json.JsonConvert.SerializeObject(lastWireInputs);

                        await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                    }

                    // The range check skips the diameter call when no valid button is selected.
                    // Parsing with the invariant culture turns "1.2" into 1.2 whatever the phone's
                    // settings.
                    if (CurrentIndex >= 0 && CurrentIndex < wiresMetrisch.Count)
                        await parent.SCU.set_wirediameterAsync(float.Parse(wiresMetrisch[CurrentIndex], System.Globalization.CultureInfo.InvariantCulture), cancellationToken);
                    await parent.SCU.setWiretypeAsync(Encoding.UTF8.GetBytes(WireType), cancellationToken);


                    IsActivityIndicatorActiv = false;
                    DidChangeValues = false;
                    return true;
                }
                
                return false;
            }

            /// <summary>
            /// Reloads without ModifyValues. The CurrentIndex setter notifies, and the wire type
            /// field does not.
            /// </summary>
            public System.Windows.Input.ICommand RefreshCommand => new Command(async () =>
            {
                await LoadWithoutActivityIndicator(CancellationToken.None);
                IsRefreshing = false;
            });

            #region INotifyPropertyChanged implementation

            public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }


        /// <summary>
        /// Edits whether the device's WLAN is on and which country it uses. Unlike the other pages,
        /// a user change of the switch or the country saves at once instead of waiting for Next.
        /// </summary>
        public class SetupWlanModel : INotifyPropertyChanged
        {
            public readonly SpeedNetModel parent;
            private bool didChangeLocValues;
            public bool DidChangeValues
            {
                get => didChangeLocValues;
                private set
                {
                    if (value != didChangeLocValues)
                    {
                        didChangeLocValues = value;
                        FirePropertyChanged();
                    }
                }
            }
            private bool isActivityIndicatorActiv;
            public bool IsActivityIndicatorActiv
            {
                get => isActivityIndicatorActiv;
                private set
                {
                    if (value != isActivityIndicatorActiv)
                    {
                        isActivityIndicatorActiv = value;
                        FirePropertyChanged();
                    }
                }
            }

            private bool wlan;
            /// <summary>
            /// The first assignment after construction or a disconnect applies loaded state
            /// silently. Later changes mark the page dirty, queue Save on the UI thread without
            /// awaiting it, and record that the user has toggled the switch.
            /// </summary>
            public bool WLAN
            {
                get => wlan;
                set
                {
                    if (wlan != value || wlanSetupHelper)
                    {
                        wlan = value;

                        if (wlanSetupHelper)
                        {
                            wlanSetupHelper = false;
                        }
                        else
                        {
                            DidChangeValues = true;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Save(CancellationToken.None);
                            });
                            isWlanOneTimeChanged = true;
                        }
                        FirePropertyChanged();
                    }
                }
            }
            bool wlanSetupHelper = true;
            /// <summary>
            /// Set by the first user toggle and never cleared. It decides whether disabling WLAN
            /// shows the connection hint.
            /// </summary>
            bool isWlanOneTimeChanged = false;

            private bool isWlanEnabled;
            /// <summary>
            /// Holds the device state after a load or save, while WLAN holds the requested state.
            /// </summary>
            public bool IsWlanEnabled
            {
                get => isWlanEnabled;
                set
                {
                    isWlanEnabled = value;

                    FirePropertyChanged();
                }
            }

            List<string> countryList = new List<string>();
            /// <summary>
            /// Names and codes are kept as two lists, and a country's name and its code are matched
            /// by position.
            /// </summary>
            public List<string> CountryList
            {
                get => countryList;
                set
                {
                    countryList = value;
                    FirePropertyChanged();
                }
            }

            List<string> countryCodeList = new List<string>();
            public List<string> CountryCodeList
            {
                get => countryCodeList;
                set
                {
                    countryCodeList = value;
                    FirePropertyChanged();
                }
            }

            string selectedCountry = "";
            /// <summary>
            /// The first assignment after construction or a disconnect counts as loaded. Later
            /// non-blank selections save at once, and blank ones only mark the page dirty.
            /// </summary>
            public string SelectedCountry
            {
                get => selectedCountry;
                set
                {
                    if (selectedCountry != value || countryHelper)
                    {
                        selectedCountry = value;
                        if (countryHelper)
                        {
                            countryHelper = false;
                        }
                        else
                        {
                            DidChangeValues = true;
                            if (!string.IsNullOrWhiteSpace(SelectedCountry))
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Save(CancellationToken.None);
                                });
                            }
                        }
                        FirePropertyChanged();
                    }
                }
            }
            bool countryHelper = true;

            private string currentip = "";
            public string CurrentIP
            {
                get => currentip;
                set
                {
                    if (currentip != value)
                    {
                        currentip = value;

                        FirePropertyChanged();
                    }
                }
            }

            private string macAdr = "";
            public string MacAdr
            {
                get => macAdr;
                set
                {
                    if (macAdr != value)
                    {
                        macAdr = value;
                        FirePropertyChanged();
                    }
                }
            }



            public SetupWlanModel(SpeedNetModel parent)
            {
                this.parent = parent;
                this.parent.ConnectionStateChanged += Parent_ConnectionStateChanged;
            }

            async void Parent_ConnectionStateChanged(object sender, EventArgs e)
            {
                
                if (parent.IsConnected)
                {
                    try
                    {
                        await Load(CancellationToken.None);
                    }
                    catch (Exception)
                    { }
                }
                else
                {
                    // WLAN is set before the helpers are re-armed. If it was on, this counts as a
                    // user change and queues a Save, which does nothing while disconnected. The
                    // country selection is kept.
                    ModifyValues(() =>
                    {
                        WLAN = false;
                        IsWlanEnabled = false;
                        wlanSetupHelper = countryHelper = true;
                    });
                }
                FirePropertyChanged(nameof(InputEnabled));
            }

            public async Task Load(CancellationToken cancellationToken)
            {
                await ModifyValues(async () =>
                {
                    if (parent.IsConnected)
                    {
                        IsActivityIndicatorActiv = true;
                        await LoadWithoutActivityIndicator(cancellationToken);
                        IsActivityIndicatorActiv = false;
                    }
                });
            }

            /// <summary>
            /// Only 0 and 1 from the device change WLAN. Country names and codes come from the n
            /// and c attributes of each id element, and the device's current code is turned into a
            /// name through the shared position. Interface details are read only while WLAN is on.
            /// </summary>
            async Task LoadWithoutActivityIndicator(CancellationToken cancellationToken)
            {
                var wifiEnabled = await parent.SCU.isWiFiEnabledAsync(10000, cancellationToken);
                if (wifiEnabled == 0)
                {
                    WLAN = false;
                }
                else if (wifiEnabled == 1)
                {
                    WLAN = true;
                }

                var availableCountryCodes = await parent.SCU.getWiFiCountryCodes_AsTextAsync(10000, cancellationToken);

                var xdc = System.Xml.Linq.XDocument.Parse(availableCountryCodes);
                CountryList = xdc.Descendants("id").Select(element => element.Attribute("n").Value).Distinct().ToList();
                CountryCodeList = xdc.Descendants("id").Select(element => element.Attribute("c").Value).Distinct().ToList();

                var countryCode = await parent.SCU.getWiFiCountryCode_AsTextAsync(10000, cancellationToken);
                if (CountryCodeList.Contains(countryCode))
                {
                    var foundId = CountryCodeList.IndexOf(countryCode);
                    // Goes through the setter. After the first load, a different name here counts
                    // as a change and queues a Save.
                    SelectedCountry = CountryList[foundId];
                }

                if (WLAN)
                {
                    await setCurrentInterfaceValues(cancellationToken);
                }

                IsWlanEnabled = WLAN;
            }

            async Task ModifyValues(Func<Task> modifier)
            {
                var last = LastValues();
                await modifier();
                ProcessChanges(last);
            }

            void ModifyValues(Action modifier)
            {
                var last = LastValues();
                modifier();
                ProcessChanges(last);
            }

            (bool isWlanEnabled, bool wlan) LastValues()
            {
                return (this.isWlanEnabled, this.wlan);
            }

            /// <summary>
            /// Compares only the two WLAN flags, then clears DidChangeValues.
            /// </summary>
            void ProcessChanges((bool isWlanEnabled, bool wlan) last)
            {
                if (last.isWlanEnabled != IsWlanEnabled)
                {
                    FirePropertyChanged(nameof(IsWlanEnabled));
                }

                if (last.wlan != WLAN)
                {
                    FirePropertyChanged(nameof(WLAN));
                }

                DidChangeValues = false;
            }

            /// <summary>
            /// Requires a selected country. Its code is sent when the name is in the list, and then
            /// the WLAN state is applied. Returns false when disconnected or when no country is
            /// selected.
            /// </summary>
            public async Task<bool> Save(CancellationToken cancellationToken)
            {
                if (parent.IsConnected)
                {
                    IsActivityIndicatorActiv = true;

                    if (string.IsNullOrWhiteSpace(SelectedCountry))
                    {
                        await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupNoCountrySelected, AppResources.Ok);
                        IsActivityIndicatorActiv = false;
                        return false;
                    }

                    if (CountryList.Contains(SelectedCountry))
                    {
                        var foundId = CountryList.IndexOf(SelectedCountry);
                        await parent.SCU.setWiFiCountryCodeAsync(Encoding.UTF8.GetBytes(CountryCodeList[foundId]), cancellationToken);
                    }

                    await setWLAN(cancellationToken);

                    IsActivityIndicatorActiv = false;
                    DidChangeValues = false;
                    return true;
                }
                
                return false;
            }

            /// <summary>
            /// Enabling sends 1, then polls the WLAN interface up to 10 times, 500 ms apart, for
            /// its address. Disabling first shows the hint when the app is connected over WLAN and
            /// the user has toggled the switch, then sends 0. Any exception there is swallowed, and
            /// IsWlanEnabled keeps its value.
            /// </summary>
            private async Task setWLAN(CancellationToken cancellationToken)
            {
                if (WLAN)
                {
                    await parent.SCU.setWiFiEnabledAsync(1, cancellationToken);

                    await setCurrentInterfaceValues(cancellationToken, 10);

                    IsWlanEnabled = true;
                }
                else
                {
                    try
                    {
                        if (parent.ActualConnectionState == ConnectionState.WLAN && isWlanOneTimeChanged)
                        {
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.ArcSenseSetupHintWifiConnected, AppResources.Ok);
                        }
                        await parent.SCU.setWiFiEnabledAsync(0, cancellationToken);
                        IsWlanEnabled = false;
                    }
                    catch (Exception) { }
                }
            }

            /// <summary>
            /// Polls like the LAN page but for the interface named WLAN. A missing IPv4 attribute
            /// clears CurrentIP and the loop keeps waiting. No port number is read here.
            /// </summary>
            async Task setCurrentInterfaceValues(CancellationToken cancellationToken, int tryXRunsEach500Ms = 1)
            {
                System.Xml.Linq.XDocument xdc = new System.Xml.Linq.XDocument();

                var index = -1;
                try
                {
                    for (int i = 1; i <= tryXRunsEach500Ms; i++)
                    {
                        var getIPInterfacesAsText = await parent.SCU.getIPInterfaces_AsTextAsync(10000, cancellationToken);

                        xdc = System.Xml.Linq.XDocument.Parse(getIPInterfacesAsText);

                        var child_Attributes = xdc.Root.Descendants("interface").Select(e => e.Attribute("name")).ToList();

                        index = -1;
                        for (int kl = 0; kl < child_Attributes.Count; kl++)
                        {
                            if (child_Attributes[kl].Value == "WLAN")
                            {
                                index = kl;
                                break;
                            }
                        }

                        if (index != -1)
                        {
                            var child_Attrib_IpV4 = xdc.Root.Descendants("interface").Select(e => e.Attribute("IPv4")).ToList();
                            if (child_Attrib_IpV4[index] != null && child_Attrib_IpV4[index].Value != null && child_Attrib_IpV4[index].Value != CurrentIP)
                            {
                                CurrentIP = child_Attrib_IpV4[index].Value != null ? child_Attrib_IpV4[index].Value : "";
                                break;
                            }
                            else if (child_Attrib_IpV4[index] == null || child_Attrib_IpV4[index].Value == null)
                            {
                                CurrentIP = "";
                            }
                        }

                        await Task.Delay(500);
                    }

                    if (index != -1)
                    {
                        var child_Attrib_MAC = xdc.Root.Descendants("interface").Select(e => e.Attribute("MAC")).ToList();

                        if (child_Attrib_MAC[index] != null)
                        {
                            MacAdr = child_Attrib_MAC[index].Value != null ? child_Attrib_MAC[index].Value : "";
                        }
                    }
                }
                catch (Exception) { }
            }

            private bool isRefreshing;
            public bool IsRefreshing
            {
                get => isRefreshing;
                set
                {
                    isRefreshing = value;
                    FirePropertyChanged();
                }
            }

            /// <summary>
            /// Reloads without ModifyValues or the busy indicator. WLAN and country changes go
            /// through their setters and can therefore queue a Save.
            /// </summary>
            public System.Windows.Input.ICommand RefreshCommand => new Command(async () =>
            {
                await LoadWithoutActivityIndicator(CancellationToken.None);
                IsRefreshing = false;
            });

            /// <summary>
            /// Follows the parent's connection state. The connection handler raises it after every
            /// change.
            /// </summary>
            public bool InputEnabled => parent.IsConnected;

            #region INotifyPropertyChanged implementation

            public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }

    }
}
