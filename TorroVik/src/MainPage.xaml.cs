/*
 * Acts as the app's start page, and its constructor must finish setup before anything else runs.
 * It first seeds default settings into Application.Current.Properties, then wires the tap
 * gestures. It then opens an imported job if it was given JSON text for one. Each tap pushes a
 * selection page or the web interface onto the page's Navigation stack. Imported data is
 * deserialized on the main thread and handed to the matching wizard page. While the page is shown
 * it starts a background data request and enables the master-detail swipe gesture; on iOS it also
 * exposes the bottom safe-area inset through BottomMargin.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorroVik.Utils.AzureSqData;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;
using TorroVik.CustomPages;
using TorroVik.MigMagWizard;
using TorroVik.MigMagWizard.Model;
using TorroVik.MigMagWizard.Model.Mail;
using TorroVik.Utils.Firebase;
using TorroVik.WigWizard;
using TorroVik.WigWizard.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace TorroVik
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Defaults to 0.0 and is only written on iOS, so on other platforms bindings to
        /// BottomMargin always see zero.
        /// </summary>
        public static readonly BindableProperty BottomMarginProperty = BindableProperty.Create("BottomMargin", typeof(double), typeof(MainPage), 0.0);

        public double BottomMargin
        {
            get { return (double)GetValue(BottomMarginProperty); }
            private set { SetValue(BottomMarginProperty, value); }
        }

        public MainPage(string migmag, string wig)
        {
            InitializeComponent();

            // Runs before any navigation, so every settings key has a value by the time a wizard
            // page can be pushed.
            setupSettings();

            tapMigMagWizard.Tapped += OpenMigMag;
            tapWigWizard.Tapped += OpenWig;
            tapWebInterface.Tapped += async (s, e) => await ShowWebInterfaceAsync();



            // The MIG MAG string wins: if both arguments are non-empty, only the MIG MAG import is
            // shown and the WIG string is ignored.
            if (!string.IsNullOrEmpty(migmag))
            {
                ShowMailDataMigMag(migmag);
            }
            else if (!string.IsNullOrEmpty(wig))
            {
                ShowMailDataWig(wig);
            }
        }

        public void ShowMailDataWig(string wig)
        {
            // The posted lambda runs after the constructor returns, so deserialization and
            // navigation happen once the page exists on the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {

                WigModel wigModel = JsonConvert.DeserializeObject<WigModel>(wig);

                // Both import paths tag their model with the same StorageName before opening the
                // wizard.
                wigModel.StorageName = "mailImport";

                await this.Navigation.PushAsync(new WigWizardPage(wigModel), false);
            });
        }

        public void ShowMailDataMigMag(string mailData)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                MigMagModel migMagmodel = await  JsonConvert.DeserializeObject<MailModel>(mailData).GetMigMagModelAsync();
                // A null model from the conversion is reported as a wrong-format alert, and no
                // wizard page is pushed.
                if (migMagmodel == null)
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.IdsImportExternalData, AppResources.IdsWrongFormat, AppResources.Ok);
                    return;
                }

                migMagmodel.StorageName = "mailImport";

                await this.Navigation.PushAsync(new WizardPage(migMagmodel), false);
            });

        }

        async Task ShowWebInterfaceAsync()
        {
            await TorvavelNavigationPage.ShowWebInterfaceAsync(Navigation);
        }

        void OpenMigMag(object sender, System.EventArgs e)
        {
            // Skips the push when a SqSelectPage is already on top, so repeated taps don't stack
            // duplicates; the Count check keeps Last() from throwing on an empty stack.
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(SqSelectPage))
                Navigation.PushAsync(new SqSelectPage(), false);

        }

        void OpenWig(object sender, System.EventArgs e)
        {
            // Same guard as OpenMigMag, checked against WigSqSelectPage.
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(WigSqSelectPage))
                Navigation.PushAsync(new WigSqSelectPage(), false);

        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Runs on every size allocation, so the inset is re-read after layout changes such as
            // rotation.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Thickness safeAreaInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<iOS>());
                BottomMargin = safeAreaInsets.Bottom;
            }
        }

        /// <summary>
        /// Each key is written only when absent, so values the user already changed persist. All
        /// values are stored as strings: for example, thermal efficiency defaults to "80" for MIG
        /// MAG and "73" for WIG, and the ArcSensor list starts as the empty JSON array "[]".
        /// </summary>
        void setupSettings()
        {
            // Units
            if (!Application.Current.Properties.ContainsKey("SettingIsEnNorm"))
            {
                Application.Current.Properties["SettingIsEnNorm"] = "true";
            }
            if (!Application.Current.Properties.ContainsKey("SettingIsMetric"))
            {
                Application.Current.Properties["SettingIsMetric"] = "true";
            }

            // MIG MAG
            if (!Application.Current.Properties.ContainsKey("SettingsThermalEfficency"))
            {
                Application.Current.Properties["SettingsThermalEfficency"] = "80";
            }

            // WIG
            if (!Application.Current.Properties.ContainsKey("SettingsThermalEfficency_Wig"))
            {
                Application.Current.Properties["SettingsThermalEfficency_Wig"] = "73";
            }

            if (!Application.Current.Properties.ContainsKey("SettingsFillerLengthWig"))
            {
                Application.Current.Properties["SettingsFillerLengthWig"] = "100";
            }

            if (!Application.Current.Properties.ContainsKey("SettingsFillerLengthRestWig"))
            {
                Application.Current.Properties["SettingsFillerLengthRestWig"] = "7";
            }

            // ArcSensor: the wire types entered last
            if (!Application.Current.Properties.ContainsKey("ArcSensorLastWireTypes"))
            {
                Application.Current.Properties["ArcSensorLastWireTypes"] = "[]";
            }


        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Started on the thread pool and not awaited, so OnAppearing returns without waiting
            // for the request.
            Task.Run(async () => { await SqData.RequestSqDataAsync(); });

            if (Application.Current.MainPage is MasterDetailPage page)
            {
                page.IsGestureEnabled = true;
            }

            FirebaseAnalytics.LogStartScreen();

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Application.Current.MainPage is MasterDetailPage page)
            {
                // After leaving this page the swipe gesture stays enabled on Android and other
                // platforms but is turned off on iOS; OnAppearing turns it back on.
                page.IsGestureEnabled = (Device.RuntimePlatform == Device.iOS) ? false : true;
            }
        }
    }
}
