/*
 * Builds a settings screen that loads saved choices from Application.Current.Properties into two
 * pickers and four range sliders, then writes each later change back under the same key. The norm
 * picker stores "true" or "false" for EN versus AWS. The unit picker does the same for metric
 * versus imperial and also drives how the two filler-length sliders are labelled. Slider handlers
 * are attached before the slider's starting value is set, and every handler both refreshes its
 * label and saves the value, so the labels and the stored values are produced by the same code.
 */
using System;
using System.Globalization;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.RangeSlider.Forms;

namespace TorroVik.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        bool IsEnNorm;
        /// <summary>
        /// Decides whether the filler-length labels show whole centimetres or inches; the unit
        /// picker handler updates it before the labels are reformatted.
        /// </summary>
        bool IsMetric;

        public SettingsPage()
        {
            InitializeComponent();

            // Reading through the indexer requires the key to exist already. Any value that is not
            // the string "true", including a non-string value, reads as false and selects AWS.
            IsEnNorm = Application.Current.Properties["SettingIsEnNorm"] as string == "true";
            if (IsEnNorm)
            {
                PickerNorm.SelectedItem = "EN";
            }
            else
            {
                PickerNorm.SelectedItem = "AWS";
            }
            // Writes only to the stored properties; nothing else on this page depends on the norm.
            PickerNorm.SelectedIndexChanged += delegate (System.Object sender, System.EventArgs args)
            {
                if (PickerNorm.SelectedItem.ToString() == "EN")
                {
                    Application.Current.Properties["SettingIsEnNorm"] = "true";
                }
                else
                {
                    Application.Current.Properties["SettingIsEnNorm"] = "false";
                }
            };

            IsMetric = Application.Current.Properties["SettingIsMetric"] as string == "true";
            if (IsMetric)
            {
                PickerUnit.SelectedItem = AppResources.Metrisch; 
            }
            else
            {
                PickerUnit.SelectedItem = AppResources.Imperial; 
            }
            PickerUnit.SelectedIndexChanged += delegate (System.Object sender, System.EventArgs args)
            {
                // The selection is compared against the localized resource text, so the picker
                // items must use exactly the same AppResources strings.
                if (PickerUnit.SelectedItem.ToString() == AppResources.Metrisch) 
                {
                    Application.Current.Properties["SettingIsMetric"] = "true";
                    IsMetric = true;
                }
                else
                {
                    Application.Current.Properties["SettingIsMetric"] = "false";
                    IsMetric = false;
                }
                // Calls the length handlers directly with the sliders as senders, so both labels
                // switch units at once without their values changing; the args are unused.
                SliderChangedFillerLengthRestWig(RangeSliderWigFillerLengthRest, null);
                SliderChangedFillerLengthWig(RangeSliderWigFillerLength, null);
            };

            // Convert.ToInt32 rounds the stored number to the nearest integer, so a saved 72.6
            // starts the slider at 73.
            var intThermalEfficiency = Convert.ToInt32(Application.Current.Properties["SettingsThermalEfficency"]);
            RangeSliderWirkungsgrad.UpperValueChanged += (s, e) => SliderChanged(s, e);
            RangeSliderWirkungsgrad.UpperValue = intThermalEfficiency;
            LabelWirkungsgrad.Text = ((int)RangeSliderWirkungsgrad.UpperValue) + "%";

            intThermalEfficiency = Convert.ToInt32(Application.Current.Properties["SettingsThermalEfficency_Wig"]);
            RangeSliderWirkungsgradWig.UpperValueChanged += (s, e) => SliderChangedWig(s, e);
            RangeSliderWirkungsgradWig.UpperValue = intThermalEfficiency;
            LabelWirkungsgradWig.Text = ((int)RangeSliderWirkungsgradWig.UpperValue) + "%";

            intThermalEfficiency = Convert.ToInt32(Application.Current.Properties["SettingsFillerLengthWig"]);
            RangeSliderWigFillerLength.UpperValueChanged += (s, e) => SliderChangedFillerLengthWig(s, e);
            RangeSliderWigFillerLength.UpperValue = intThermalEfficiency;
            if (IsMetric)
            {
                LabelWigFillerLength.Text = ((int)RangeSliderWigFillerLength.UpperValue) + AppResources.CM; 
            }
            else
            {
                // Sliders hold centimetres. Imperial text divides by 2.54 and keeps three
                // decimals, for example 30 → 11.811 → "11.811". The "#.000" format drops a leading
                // zero, so 2 cm shows ".787".
                LabelWigFillerLength.Text = (Math.Round(RangeSliderWigFillerLength.UpperValue / 2.54, 3)).ToString("#.000", CultureInfo.InvariantCulture) + AppResources.Inch; 
            }

            intThermalEfficiency = Convert.ToInt32(Application.Current.Properties["SettingsFillerLengthRestWig"]);
            RangeSliderWigFillerLengthRest.UpperValueChanged += (s, e) => SliderChangedFillerLengthRestWig(s, e);
            RangeSliderWigFillerLengthRest.UpperValue = intThermalEfficiency;
            if (IsMetric)
            {
                LabelWigFillerLengthRest.Text = ((int)RangeSliderWigFillerLengthRest.UpperValue) + AppResources.CM; 
            }
            else
            {
                LabelWigFillerLengthRest.Text = (Math.Round(RangeSliderWigFillerLengthRest.UpperValue / 2.54, 3)).ToString("#.000", CultureInfo.InvariantCulture) + AppResources.Inch; 
            }
        
        }
        /// <summary>
        /// Works out the rest-length label from the sender slider's current value, so callers must
        /// pass that slider and not null. Metric text truncates, so 12.7 shows "12".
        /// </summary>
        void SliderChangedFillerLengthRestWig(object s, EventArgs e)
        {
            var obj = s as RangeSliderWithEffect;
            if (IsMetric)
            {
                LabelWigFillerLengthRest.Text = ((int)obj.UpperValue) + AppResources.CM; 
            }
            else
            {
                LabelWigFillerLengthRest.Text = (Math.Round(obj.UpperValue / 2.54, 3)).ToString("#.000", CultureInfo.InvariantCulture) + AppResources.Inch; 
            }
            

            // Stores the raw slider value in centimetres whatever unit is shown, which is why a
            // unit switch only needs to reformat the label.
            Application.Current.Properties["SettingsFillerLengthRestWig"] = obj.UpperValue;
        }

        void SliderChangedFillerLengthWig(object s, EventArgs e)
        {
            var obj = s as RangeSliderWithEffect;
            if (IsMetric)
            {
                LabelWigFillerLength.Text = ((int)obj.UpperValue) + AppResources.CM; 
            }
            else
            {
                LabelWigFillerLength.Text = (Math.Round(obj.UpperValue / 2.54, 3)).ToString("#.000", CultureInfo.InvariantCulture) + AppResources.Inch; 
            }
            

            Application.Current.Properties["SettingsFillerLengthWig"] = obj.UpperValue;
        }

        void SliderChangedWig(object s, EventArgs e)
        {
            var obj = s as RangeSliderWithEffect;
            LabelWirkungsgradWig.Text = ((int)obj.UpperValue) + "%";

            Application.Current.Properties["SettingsThermalEfficency_Wig"] = obj.UpperValue;
        }

        /// <summary>
        /// Shows whole percent by truncation and saves the unrounded value. On the next load the
        /// constructor's Convert.ToInt32 rounds it instead.
        /// </summary>
        void SliderChanged(object s, EventArgs e)
        {
            var obj = s as RangeSliderWithEffect;
            LabelWirkungsgrad.Text = ((int)obj.UpperValue) + "%";

            Application.Current.Properties["SettingsThermalEfficency"] = obj.UpperValue;
        }
    }
}
