/*
 * Runs Bluetooth device registration over and over until it yields connection parameters, then
 * replaces itself in navigation with the ArcSensor setup wizard for that machine. The scan loop is
 * started on the main thread when the page appears. It is guarded by the scanningCTS field, which
 * OnAppearing checks and OnParentSet cancels when the page leaves its parent. A pass that throws
 * is retried after a short delay, and a TaskCanceledException ends the loop.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using Torvavel.MCUConnect.UI;
using TorroVik.Utils.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor
{
    public partial class SetupArcSensor : ContentPage, IEntertainerPage
    {
        /// <summary>
        /// Reading reports whether the indicator is running, while writing goes through
        /// Entertainer.ShowActivityIndicator for this page.
        /// </summary>
        public bool ShowActivityIndicator
        {
            get { return this.Indicator.IsRunning; }
            set { Entertainer.ShowActivityIndicator(this, value); }
        }

        ActivityIndicator IEntertainerPage.Indicator => Indicator;

        StackLayout IEntertainerPage.IndicatorLayout => IndicatorLayout;

        AbsoluteLayout IEntertainerPage.BaseLayout => BaseLayout;

        Label IEntertainerPage.SmartAlek => this.SmartAlek;

        /// <summary>
        /// Non-null only while a scan loop is running, so OnAppearing can refuse to start a second
        /// one and OnParentSet can stop it.
        /// </summary>
        private CancellationTokenSource scanningCTS;

        public SetupArcSensor()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Appearing again while a loop is still active, for example after returning from
            // another page, must not start a parallel scan.
            if (scanningCTS != null)
                return;
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // The using disposes the source when the loop ends by break or by cancellation.
                using (scanningCTS = new CancellationTokenSource())
                {
                    while (!scanningCTS.IsCancellationRequested)
                    {
                        // Each pass awaits one registration attempt and passes a callback that
                        // turns the activity indicator on.
                        try
                        {
                            (RegisterSpeedNetCertificateResult Status, MachineConnectionParameterset MCP) = await RegisterSpeedNetCertificate.RegisterBluetoothDevice
                            (
                                scanningCTS.Token,
                                () => { ShowActivityIndicator = true; },
                                Navigation,
                                false,
                                null
                            );

                            // Only an Ok status with parameters moves on: a connection is fetched
                            // by the machine ID and name, the wizard is pushed, and this page is
                            // removed so going back skips the scan.
                            if (Status == RegisterSpeedNetCertificateResult.Ok && MCP != null)
                            {
                                var p = MCP;
                                var machineConnection = MachineConnection.GetConnection(p.MachineID, p.MachineName, p);
                                var wizard = new SetupArcSensorWizard(machineConnection);
                                // The wizard raises Closed when it leaves its parent, so it
                                // releases its model once it is gone.
                                wizard.Closed += (s, e) => wizard.Dispose();
                                await Navigation.PushAsync(wizard);
                                Navigation.RemovePage(this);
                                break;
                            }
                            else if (Status == RegisterSpeedNetCertificateResult.UserCanceled || Status == RegisterSpeedNetCertificateResult.NotSupported)
                            {
                                // After a cancel or NotSupported result, a denied location
                                // permission shows an alert and pops the page; otherwise the loop
                                // tries again.
                                if (await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>() == PermissionStatus.Denied)
                                {
                                    await DisplayAlert(AppResources.Information, AppResources.PairDeviceLocationPermissionDenied, AppResources.PairDeviceOk);
                                    await Navigation.PopAsync();
                                }
                            }
                            // Hides the indicator before the next pass.
                            this.ShowActivityIndicator = false;
                        }
                        catch (TaskCanceledException)
                        {
                            // Cancellation ends the loop, whereas any other exception only delays
                            // the next pass by 100 ms.
                            break;
                        }
                        catch (Exception ex)
                        {
                            // sth went wrong => retry in a few moments
                            await Task.Delay(100);
                        }
                    }
                    // Clearing the field lets a later OnAppearing start a fresh scan.
                    scanningCTS = null;
                }
            });

        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed, so the running scan is cancelled; the null
            // check covers the case where no loop is active.
            if (Parent == null)
            {
                scanningCTS?.Cancel();
            }
        }
    }
}
