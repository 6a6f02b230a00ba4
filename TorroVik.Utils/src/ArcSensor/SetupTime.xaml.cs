/*
 * Replaces the timezone picker's own list with a pushed selection page. Focusing the picker opens
 * a page built from the bound model's timezone list, and a choice made there is written back to
 * the model's selected timezone.
 */
using System;

using HtmlAgilityPack;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorroVik.Utils.Extensions;

namespace TorroVik.Utils.ArcSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupTime : ContentView
    {
        /// <summary>
        /// Blocks a second page push while one is still awaited, and is reset once the push
        /// completes.
        /// </summary>
        private bool isClickable = true;
        public SetupTime()
        {
            InitializeComponent();
            TimezonePicker.Focused += TimezoneFocused;
        }

        void TimezoneFocused(object sender, FocusEventArgs e)
        {
            // Unfocusing first keeps the picker's native list from opening.
            TimezonePicker.Unfocus();
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (isClickable)
                {
                    isClickable = false;
                    var model = BindingContext as SetupArcSensorWizardModel.SetupTimeModel;
                    if (model != null)
                    {
                        var page = new SetupArcSensorWizardModelDetail.TimeDetail.SelectTimezonePage(model?.TimezoneList);
                        // Subscribed before pushing, so a selection on the page reaches
                        // TimezoneChanged.
                        page.TimezonePressed += TimezoneChanged;
                        await Navigation.PushAsync(page);
                    }
                    isClickable = true;
                }
            });
        }

        void TimezoneChanged(object sender, SetupArcSensorWizardModelDetail.TimeDetail.SelectTimezoneEventArgs e)
        {
            var model = BindingContext as SetupArcSensorWizardModel.SetupTimeModel;
            // If the binding context is not a SetupTimeModel, the choice is dropped.
            if (model != null)
            {
                model.SelectedTimeZone = e.Data;
            }
        }
    }
}
