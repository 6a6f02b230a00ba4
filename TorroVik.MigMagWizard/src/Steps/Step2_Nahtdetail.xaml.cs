/*
 * Collects seam dimensions for a wizard step and writes them into the MigMagModel held in
 * BindingContext. Each entry commits its value when it loses focus: commas become dots, the text
 * is parsed with the invariant culture, inches are converted to millimetres unless the metric
 * setting is "true", and any parse failure stores 0. The back and next buttons clear the seam
 * image and broadcast a "ShowContent" message carrying a step index. StartView or
 * StartViewWithouNavigation must be called only after BindingContext holds a model whose Seamtype
 * is set, because startSetup reads the image and slider bounds from it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorroVik.Utils.Resources;
using TorroVik.Utils.Enums;
using TorroVik.MigMagWizard.Model;
using System.Globalization;

namespace TorroVik.MigMagWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step2_Nahtdetail : ContentView
    {
       
        public Step2_Nahtdetail()
        {
            InitializeComponent();
            // Both buttons only send an index through NextView, with 2 for back and 3 for next,
            // and whichever subscriber receives "ShowContent" decides what to show.
            this.Back2_detail.Clicked += (a, b) => NextView(2);
            this.Next2_detail.Clicked += (a, b) => NextView(3);

            // The Properties indexer throws if the "SettingIsMetric" key is absent. Any value
            // other than the string "true", including a non-string value, counts as imperial, so
            // the unit labels switch to inches.
            if ((Application.Current.Properties["SettingIsMetric"] as string) != "true")
            {
                UnitDicke.Text = AppResources.Inch;
                UnitNahtbreite.Text = AppResources.Inch;
                UnitNahtdicke.Text = AppResources.Inch;
                UnitNahtüberhöhung.Text = AppResources.Inch;
                UnitSpalt.Text = AppResources.Inch;
                UnitSteghöhe.Text = AppResources.Inch;
                UnitVersatz.Text = AppResources.Inch;
            }

            // These handlers are attached to Unfocused, so a value is written to the model every
            // time its field loses focus, even if it is unchanged.
            EntryMaterial.Unfocused += Material_Completed;
            EntryAngle.Unfocused += Angle_Completed;
            EntryDistance.Unfocused += Distance_Completed;
            EntryGap.Unfocused += Gap_Completed;
            EntryReinforcement.Unfocused += Reinforcement_Completed;
            EntryRootFace.Unfocused += RootFace_Completed;
            EntryThroatThickness.Unfocused += ThroatThickness_Completed;
            EntryWidth.Unfocused += Width_Completed;
        }

        private void Width_Completed(object sender, FocusEventArgs e)
        {
            // Replacing commas lets "2,5" parse as 2.5 under the invariant culture. Input that
            // already uses a thousands separator, such as "1,234.5", becomes "1.234.5" and falls
            // through to the catch, which stores 0.
            string value = ((Entry)sender).Text.Replace(",", ".");
            try
            {
                // In imperial mode the value typed in inches is stored in millimetres, so 0.5
                // becomes 12.7. Empty or non-numeric text makes double.Parse throw, and the catch
                // stores 0.
                if (Application.Current.Properties["SettingIsMetric"] as string == "true")
                {
                    ((MigMagModel)BindingContext).Width = double.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ((MigMagModel)BindingContext).Width = double.Parse(value, CultureInfo.InvariantCulture) * 25.4;
                }
            }
            catch (Exception) { ((MigMagModel)BindingContext).Width = 0; }
        }

        private void ThroatThickness_Completed(object sender, FocusEventArgs e)
        {
            // This handler repeats the Width pattern for ThroatThickness, with the same conversion
            // by 25.4 and 0 on failure.
            string value = ((Entry)sender).Text.Replace(",", ".");
            try
            {
                if (Application.Current.Properties["SettingIsMetric"] as string == "true")
                {
                    ((MigMagModel)BindingContext).ThroatThickness = double.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ((MigMagModel)BindingContext).ThroatThickness = double.Parse(value, CultureInfo.InvariantCulture) * 25.4;
                }
            }
            catch (Exception) { ((MigMagModel)BindingContext).ThroatThickness = 0; }
        }

        private void RootFace_Completed(object sender, FocusEventArgs e)
        {
            // This handler repeats the same pattern for RootFace.
            string value = ((Entry)sender).Text.Replace(",", ".");
            try
            {
                if (Application.Current.Properties["SettingIsMetric"] as string == "true")
                {
                    ((MigMagModel)BindingContext).RootFace = double.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ((MigMagModel)BindingContext).RootFace = double.Parse(value, CultureInfo.InvariantCulture) * 25.4;
                }
            }
            catch (Exception) { ((MigMagModel)BindingContext).RootFace = 0; }
        }

        private void Reinforcement_Completed(object sender, FocusEventArgs e)
        {
            // This handler repeats the same pattern for Reinforcement.
            string value = ((Entry)sender).Text.Replace(",", ".");
            try
            {
                if (Application.Current.Properties["SettingIsMetric"] as string == "true")
                {
                    ((MigMagModel)BindingContext).Reinforcement = double.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ((MigMagModel)BindingContext).Reinforcement = double.Parse(value, CultureInfo.InvariantCulture) * 25.4;
                }
            }
            catch (Exception) { ((MigMagModel)BindingContext).Reinforcement = 0; }
        }

        private void Gap_Completed(object sender, FocusEventArgs e)
        {
            // This handler repeats the same pattern for Gap.
            string value = ((Entry)sender).Text.Replace(",", ".");
            try
            {
                if (Application.Current.Properties["SettingIsMetric"] as string == "true")
                {
                    ((MigMagModel)BindingContext).Gap = double.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ((MigMagModel)BindingContext).Gap = double.Parse(value, CultureInfo.InvariantCulture) * 25.4;
                }
            }
            catch (Exception) { ((MigMagModel)BindingContext).Gap = 0; }
        }

        private void Distance_Completed(object sender, FocusEventArgs e)
        {
            // This handler writes the Distance entry into the model's Seamdistance property, with
            // the same parsing and inch conversion.
            string value = ((Entry)sender).Text.Replace(",", ".");
            try
            {
                if (Application.Current.Properties["SettingIsMetric"] as string == "true")
                {
                    ((MigMagModel)BindingContext).Seamdistance = double.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ((MigMagModel)BindingContext).Seamdistance = double.Parse(value, CultureInfo.InvariantCulture) * 25.4;
                }
            }
            catch (Exception) { ((MigMagModel)BindingContext).Seamdistance = 0; }
        }

        private void Angle_Completed(object sender, FocusEventArgs e)
        {
            // The angle is stored exactly as typed, with no conversion by 25.4 in either unit
            // setting, so 30 stays 30. A parse failure still stores 0.
            string value = ((Entry)sender).Text.Replace(",", ".");
            try
            {
               ((MigMagModel)BindingContext).Angle = double.Parse(value, CultureInfo.InvariantCulture);
            }
            catch (Exception) { ((MigMagModel)BindingContext).Angle = 0; }
        }

        /// <summary>
        /// The EventArgs parameter still binds to Unfocused because FocusEventArgs derives from
        /// EventArgs. The handler writes MaterialThickness using the same conversion and fallback
        /// to 0.
        /// </summary>
        private void Material_Completed(object sender, EventArgs e)
        {
            string value = ((Entry)sender).Text.Replace(",", ".");
            try
            {              
                if (Application.Current.Properties["SettingIsMetric"] as string == "true")
                {
                    ((MigMagModel)BindingContext).MaterialThickness = double.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ((MigMagModel)BindingContext).MaterialThickness = double.Parse(value, CultureInfo.InvariantCulture) * 25.4;
                }

            }
            catch (Exception) { ((MigMagModel)BindingContext).MaterialThickness = 0; }
        }

        private void NextView(int i)
        {
            // The image source is emptied before the message is sent, so this view drops its seam
            // image when the user leaves the step.
            NahtDetail.Source = "";
            MessagingCenter.Send<object, int>(this, "ShowContent", i);
        }

        public void StartView()
        {
            // The navigation buttons are shown here and hidden by the internal variant below. Both
            // variants then run the same setup.
            NavigationButtons.IsVisible = true;
            startSetup();
        }

        internal void StartViewWithouNavigation()
        {
            NavigationButtons.IsVisible = false;
            startSetup();
        }

        private void startSetup()
        {
            // The image source comes from Seamtype with the arguments 1 and "mig". Each slider's
            // LowerValue is taken from Item1 of the matching min/max pair and cast to float. Upper
            // values are not set here.
            NahtDetail.Source = ((MigMagModel)BindingContext).Seamtype.ImageSourceStringmitBemassung(1, "mig");
            SliderAngle.LowerValue = (float)((MigMagModel)BindingContext).Seamtype.GetMinMaxÖffnungswinkel().Item1;
            SliderGap.LowerValue = (float)((MigMagModel)BindingContext).Seamtype.GetMinMaxSpalt().Item1;

            SliderMaterial.LowerValue = (float)((MigMagModel)BindingContext).Seamtype.GetMinMaxMaterial().Item1;

            SliderReinforcement.LowerValue = (float)((MigMagModel)BindingContext).Seamtype.GetMinMaxNahtüberhöhung().Item1;
            SliderRootFace.LowerValue = (float)((MigMagModel)BindingContext).Seamtype.GetMinMaxSteg().Item1;
            SliderThroatThickness.LowerValue = (float)((MigMagModel)BindingContext).Seamtype.GetMinMaxNahtdicke().Item1;
            SliderWidth.LowerValue = (float)((MigMagModel)BindingContext).Seamtype.GetMinMaxNahtbreite().Item1;
            SliderSeamDistance.LowerValue = (float)((MigMagModel)BindingContext).Seamtype.GetMinMaxVersatz().Item1;


        }
    }

}
