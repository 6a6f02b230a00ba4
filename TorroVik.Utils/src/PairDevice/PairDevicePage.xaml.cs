/*
 * Guides the user through pairing the app with a machine. The static PairAsync either runs the
 * scan-and-register step at once, when the saved hint flag is set, or pushes a hint page whose
 * Start button runs it and sets a TaskCompletionSource that PairAsync awaits. PairAndWaitAsync
 * builds on this: it re-checks the connection's pairing state and offers retries through a yes/no
 * popup. Each pairing result is turned into an alert, and an activity indicator is shown on
 * whichever page implements IEntertainerPage; the hint flag and the Android-only device name are
 * kept in Application.Current.Properties.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using Torvavel.MCUConnect.UI;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.CustomViews.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorroVik.Utils.Resources;

namespace TorroVik.Utils.PairDevice
{
    public partial class PairDevicePage : ContentPage, IEntertainerPage
    {
        /// <summary>
        /// Both keys index Application.Current.Properties, so renaming one loses the value saved
        /// under the old key.
        /// </summary>
        const string dontShowHintAgainKey = "PairDevice.DonwShowHintAgain";
        const string deviceNameKey = "PairDevice.DeviceName";

        /// <summary>
        /// Only Start_Clicked sets this; TrySetResult means only the first tap's outcome reaches
        /// the caller, and later taps change nothing.
        /// </summary>
        readonly TaskCompletionSource<bool> success = new TaskCompletionSource<bool>();

        bool firstAppear = true;


        /// <summary>
        /// Private, so the page is only created by PairAsync, which is the one place that awaits
        /// its success task.
        /// </summary>
        PairDevicePage()
        {
            InitializeComponent();
            HintImage.Source =
                ImageSource.FromResource(
                    "TorroVik.Utils.Images.pair_device_hint.png",
                    typeof(PairDevicePage).GetTypeInfo().Assembly);
            // On Android, readonly would be better, but devices running the demo machine's Tablet image can't set the read-only property for some reason.
            DeviceNameEntry.IsReadOnly = Device.RuntimePlatform != Device.Android;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs again when returning from the info page, so the entry is filled
            // only once and the user's edits are not overwritten.
            if (firstAppear)
            {
                firstAppear = false;
                // Setting Text fires DeviceNameEntry_TextChanged, which writes the same name back
                // through the DeviceName setter, or is ignored on iOS where that setter throws.
                DeviceNameEntry.Text = DeviceName;
            }
        }

        public bool ShowActivityIndicator
        {
            get => Indicator.IsRunning;
            // The getter reads the indicator directly, while the setter goes through
            // Entertainer.ShowActivityIndicator with this page.
            set => Entertainer.ShowActivityIndicator(this, value);
        }

        /// <summary>
        /// These explicit implementations expose the XAML elements so ShowEntertainer can drive
        /// this page's indicator.
        /// </summary>
        ActivityIndicator IEntertainerPage.Indicator => Indicator;
        StackLayout IEntertainerPage.IndicatorLayout => IndicatorLayout;
        AbsoluteLayout IEntertainerPage.BaseLayout => BaseLayout;
        Label IEntertainerPage.SmartAlek => SmartAlek;

        /// <summary>
        /// On success the page is popped before the hint flag is saved and the result set; on
        /// failure the page stays open, but the caller has already received false.
        /// </summary>
        async void Start_Clicked(object sender, EventArgs e)
        {
            // Passing this page as parent lets ShowEntertainer use it, or whatever page is on top
            // of its navigation stack.
            if (await RunPairingAync(this, DeviceName))
            {
                await Navigation.PopAsync(false);
                DontShowHintAgain = DontShowThisHintAgain.IsToggled;
                success.TrySetResult(true);
            }
            else
                success.TrySetResult(false);
        }

        // ReSharper disable once UnusedMember.Local
        void Info_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(
                new HTML_Page(
                    AppResources.Information,
                    "TorroVik.Utils.HTML_Files.pair_device_info.html",
                    typeof(PairDevicePage).GetTypeInfo().Assembly),
                true);
        }

        // ReSharper disable once UnusedMember.Local
        void DeviceNameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A blank entry is refilled with the stored or system name; that assignment runs this
            // handler again, this time with non-blank text.
            if (string.IsNullOrWhiteSpace(DeviceNameEntry.Text))
                DeviceNameEntry.Text = DeviceName;
            else
                try
                {
                    // Outside Android the setter throws NotImplementedException, which is
                    // swallowed, so typing there has no effect.
                    DeviceName = DeviceNameEntry.Text;
                }
                catch (NotImplementedException)
                {
                    // Nothing to do here
                }
        }

        /// <summary>
        /// Pairs the app with a device
        /// </summary>
        public static async Task<bool> PairAsync(Page parent)
        {
            // With the flag set, the hint page is skipped and the scan starts at once from the
            // caller's page.
            if (DontShowHintAgain)
                return await RunPairingAync(parent, DeviceName);
            var pairDevicePage = new PairDevicePage();
            await parent.Navigation.PushAsync(pairDevicePage);
            return await pairDevicePage.success.Task;
        }

        public static bool DontShowHintAgain
        {
            // A missing key or a value that is not a bool reads as false.
            get =>
                Application.Current.Properties.TryGetValue(dontShowHintAgainKey, out var dontShowHintAgain) &&
                dontShowHintAgain is bool value &&
                value;

            set
            {
                Application.Current.Properties[dontShowHintAgainKey] = value;
                Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// iOS always reports the system name. Android prefers a stored non-blank name and
        /// otherwise uses the system name. Any other platform throws NotImplementedException, as
        /// does the setter.
        /// </summary>
        public static string DeviceName
        {
            get
            {
                DependencyService.Get<IDeviceInformations>();
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // iOS cannot set device name, and
                        // doesn't read it from the app either.
                        // Instead, it always uses the actual name.
                        return DeviceInfo.Name;
                    case Device.Android:
                        if (Application.Current.Properties.ContainsKey(deviceNameKey))
                            if (Application.Current.Properties[deviceNameKey] is string propertyName
                                && !string.IsNullOrWhiteSpace(propertyName))
                                return propertyName;
                        return DeviceInfo.Name;
                    default:
                        throw new NotImplementedException();
                }
            }

            set
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Blank or null values are stored as given; the getter then falls back to
                    // DeviceInfo.Name.
                    Application.Current.Properties[deviceNameKey] = value;
                    Application.Current.SavePropertiesAsync();
                }
                else throw new NotImplementedException();
            }
        }

        public static async Task<bool> PairAndWaitAsync(
            MachineConnection connection,
            Page parent)
        {
            // If pairing fails, no re-check is made and the answer comes from connection.IsPaired
            // as it stands.
            if (await PairAsync(parent))
            {
                var success = await RefreshIsPairedAsync(connection, parent);
                // Repeats until the connection reports paired or the user picks cancel; each retry
                // shows the indicator while it refreshes.
                while (!success)
                    if (await PopupHelper.OpenAskYesOrNoAlertDialog(
                            connection.Name,
                            AppResources.PairDeviceRegistrationIsNotYetComplete,
                            AppResources.PairDeviceRetry,
                            AppResources.PairDeviceCancel))
                    {
                        success = await RefreshIsPairedAsync(connection, parent);
                    }
                    else
                        break;
            }
            // The answer is read from the connection rather than the local flag; a null IsPaired
            // counts as not paired.
            return connection.IsPaired ?? false;
        }

        static async Task<bool> RefreshIsPairedAsync(
            MachineConnection connection,
            Page parent)
        {
            ShowEntertainer(parent, true);
            // A null refresh result counts as not paired.
            var isPaired = await connection.RefreshIsPairedAsync(CancellationToken.None) ?? false;
            ShowEntertainer(parent, false);
            return isPaired;
        }

        static async Task<bool> RunPairingAync(Page parent, string deviceName)
        {
            // Set only if ScanAndRegisterAsync calls the callback; if it stays null, the indicator
            // is not hidden afterwards.
            IEntertainerPage activatedEntertainerPage = null;



            // The callback chooses the indicator page when the registration routine calls it, not
            // before, so a page pushed in the meantime can be the one used.
            var result = await RegisterSpeedNetCertificate.ScanAndRegisterAsync(
                CancellationToken.None,
                () => activatedEntertainerPage = ShowEntertainer(parent, true),
                parent.Navigation, deviceName);

            if (activatedEntertainerPage != null)
                activatedEntertainerPage.ShowActivityIndicator = false;

            // Only Success returns true. Every other result falls through to false, most of them
            // after showing an alert.
            switch (result)
            {
                case RegisterSpeedNetCertificateResult.Success:
                    return true;
                case RegisterSpeedNetCertificateResult.RegistrationCodeOnClientSendingFailed:
                    await parent.DisplayAlert(
                        AppResources.PairDeviceMachineResponse,
                        AppResources.PairDeviceCouldNotSendPairingConfirmation,
                        AppResources.PairDeviceOk);
                    break;
                case RegisterSpeedNetCertificateResult.SerialNumberBelow1000:
                    await parent.DisplayAlert(
                        AppResources.PairDeviceMachineResponse,
                        "You cannot pair devices with no serial number or serial numbers below 1000!!!",
                        AppResources.PairDeviceOk
                        );
                    break;
                case RegisterSpeedNetCertificateResult.LocationPermissionForDiscoveryMissing:
                case RegisterSpeedNetCertificateResult.NoCertificateForDiscovery:
                    // For the two discovery cases, an alert is shown and the top page popped only
                    // when location permission is explicitly Denied; any other status returns
                    // false with no message.
                    if ((await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>()) ==
                        PermissionStatus.Denied)
                    {
                        await parent.DisplayAlert(
                            AppResources.Information,
                            AppResources.PairDeviceLocationPermissionDenied,
                            AppResources.PairDeviceOk);
                        await parent.Navigation.PopAsync();
                    }
                    break;
                case RegisterSpeedNetCertificateResult.ConnectionCodeFromClientNotAcceptedByCP:
                    await parent.DisplayAlert(
                        AppResources.PairDeviceMachineResponse,
                        AppResources.PairDeviceTheCodeWasNotAcceptedByTheMachine,
                        AppResources.PairDeviceOk);
                    break;
                case RegisterSpeedNetCertificateResult.WrongUsernameOrPassword:
                    await parent.DisplayAlert(
                        AppResources.PairDeviceMachineResponse,
                        AppResources.PairDeviceUserHaveNotTheRightToPairADeviceOrPasswordIsNotCorrect,
                        AppResources.PairDeviceOk);
                    break;
                default:
                    await parent.DisplayAlert(
                        AppResources.PairDeviceMachineResponse,
                        string.Format(AppResources.PairDeviceErrorMessage, (int)result),
                        AppResources.PairDeviceOk);
                    break;
            }

            return false;
        }

        static IEntertainerPage ShowEntertainer(Page page, bool show)
        {
            
            // Falls back to the given page when the top of the stack is not an IEntertainerPage;
            // null if neither is, so no indicator is shown.
            IEntertainerPage ev = page as IEntertainerPage;
            
            var topPage = 
                page.Navigation.NavigationStack.Count > 0 ? 
                    page.Navigation.NavigationStack[page.Navigation.NavigationStack.Count - 1] : null;
            // The top page wins when it implements the interface, since it is the page currently
            // visible.
            if(topPage != null && topPage is IEntertainerPage p)
            {
                ev = topPage as IEntertainerPage;
            }

            if(ev != null)
            {
                ev.ShowActivityIndicator = show;
            }

            // Returned so the caller can later hide the indicator on the same page.
            return ev;
        }
    }
}
