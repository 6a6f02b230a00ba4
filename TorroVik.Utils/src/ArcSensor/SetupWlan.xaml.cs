/*
 * Lets the user pick a country and open the configured-WLAN list from a view whose BindingContext
 * is a SetupWlanModel. Each action pushes a separate page, and its event writes back into the
 * model: a country choice sets SelectedCountry, and a WLAN change reloads the model. The
 * isClickable flag is shared by both actions.
 */
using System;
using FFImageLoading.Svg.Forms;
using TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail;
using TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.WlanDetail;
using static TorroVik.Utils.ArcSensor.SetupArcSensorWizardModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupWlan : ContentView
    {
        /// <summary>
        /// Cleared while a page push is awaited, so a second tap or focus cannot push the same page
        /// twice.
        /// </summary>
        private bool isClickable = true;

        public SetupWlan()
        {
            InitializeComponent();
            LandPicker.Focused += LandFocused;
        }

        private void LandFocused(object sender, FocusEventArgs e)
        {
            // The picker is unfocused at once, and the country is chosen on SelectCountryPage
            // instead.
            LandPicker.Unfocus();
            Device.BeginInvokeOnMainThread( async () =>
            {
                if (isClickable)
                {
                    isClickable = false;
                    if (BindingContext is SetupWlanModel model)
                    {
                        var selectCountryPage = new SelectCountryPage(model?.CountryList);
                        selectCountryPage.CountryPressed += CountryChange;
                        await Navigation.PushAsync(selectCountryPage);
                    }
                    // Reset once PushAsync completes, which is when the page has been shown, not
                    // when it closes.
                    isClickable = true;
                }
            });
          
        }

        private void CountryChange(object sender, SelectCountryEventArgs e)
        {
            if (BindingContext is SetupWlanModel model)
            {
                // The country carried by the page's event becomes the model's selection.
                model.SelectedCountry = e.Data;
            }
        }

        private async void OnClickWlanNetworks(object sender, EventArgs args)
        {
            if (isClickable)
            {
                isClickable = false;

                if (BindingContext is SetupWlanModel model)
                {
                    // The page uses the parent model's MachineConnection, and its OnWlanChanged
                    // event triggers Reload below.
                    var wlan = new ConfiguredWlanPage(model?.parent.MachineConnection);
                    wlan.OnWlanChanged += Reload;
                    await Navigation.PushAsync(wlan);

                    isClickable = true;
                }
            }
        }

        private void Reload(object sender, EventArgs e)
        {
            var bindingContext = BindingContext;
            if (bindingContext is SetupWlanModel model)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The model reloads on the main thread, and the reload cannot be cancelled.
                    await model?.Load(System.Threading.CancellationToken.None);
                });
            }
        }
    }
}
