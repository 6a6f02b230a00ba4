/*
 * A wizard step view that offers the filler diameters available for the welding setup chosen in
 * earlier steps. StartView needs a WigModel as BindingContext. It narrows the given synergic lines
 * by device, base material, seam type and material thickness, then builds one sorted button per
 * distinct filler diameter. A button click stores its diameter in the model and sends
 * "ShowContent" with 4; the Back2 button sends 2.
 */
using System;
using System.Collections.Generic;
using TorroVik.Utils.Resources;
using TorroVik.Utils.SynergicLines.Wig;
using TorroVik.WigWizard.Helper;
using TorroVik.WigWizard.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorroVik.Utils.CustomViews;

namespace TorroVik.WigWizard.Steps
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Step3 : ContentView
	{
		private bool isMetrisch;
		public Step3()
		{
			InitializeComponent ();

            // Only the string "true" means metric; any other value, or a non-string value, gives
            // imperial labels.
            isMetrisch = (Application.Current.Properties["SettingIsMetric"] as string) == "true";

            Back2.Clicked += (d, e) =>
            {
                NextStep(2);
            };

		}

		internal void StartView(List<WigSynergicLine> synergicLines)
		{

            // RemoveAll changes the caller's list, so these removals persist after this method
            // returns.
            if (((WigModel)BindingContext).SqName == "TT 230i")
            {
                synergicLines.RemoveAll(item => item.polarity == "AC");
            }
            if (((WigModel)BindingContext).SqName == "MW 190")
            {
                // Only the first parameter entry's power is checked against the 190 limit.
                synergicLines.RemoveAll(item => item.parameter[0].power > 190);
            }

			DiameterList.Children.Clear();

            var material = ((WigModel)BindingContext).Basematerial;
            var seam = ((WigModel)BindingContext).Seamtype;
            var thickness = ((WigModel)BindingContext).MaterialThickness;

            List<double> values = new List<double>();

            foreach (var x in synergicLines)
            {
                if (x.material == material && x.seamtype == seam && x.materialThikness == thickness)
                {
                    var fillerThickness = x.fillerThikness;

                    // Skips diameters already collected, so lines sharing a filler size produce
                    // one button.
                    if (!values.Contains(fillerThickness))
                    {

                        // Keeps only 0 when working without filler and only non-zero sizes
                        // otherwise; for example, with IsWithoutFiller set, only 0 is kept and a
                        // single no-filler button results.
                        if (((WigModel)BindingContext).IsWithoutFiller && fillerThickness == 0)
                        {
                            values.Add(fillerThickness);

                        }
                        else if (!((WigModel)BindingContext).IsWithoutFiller && fillerThickness != 0)
                        {
                            values.Add(fillerThickness);
                        }
                    }
                }
            }
            values.Sort();
            foreach (var x in values)
            {

                ButtonFlatGray button;
                if (x == 0)
                {
                    button = new ButtonFlatGray
                    {
                        Text = AppResources.NoFiller
                    };
                    button.Style = (Style)Application.Current.Resources["Button_Menu"];
                }
                else if (isMetrisch)
                {
                    button = new ButtonFlatGray
                    {
                        Text = x + " " + AppResources.MM
                    };
                    button.Style = (Style)Application.Current.Resources["Button_Menu"];
                }
                else
                {
                    button = new ButtonFlatGray()
                    {
                        Text = Calculations.zusatz2inch(x)
                    };
                    button.Style = (Style)Application.Current.Resources["Button_Menu"];
                }
                // Each iteration's x is captured separately, so every button reports its own
                // diameter.
                button.Clicked += (e, g) =>
                {
                    OnButtonClicked(x);
                };
                DiameterList.Children.Add(button);
            }

		}

		void OnButtonClicked(double x)
		{
            ((WigModel)BindingContext).FillerDiameter = x;
            // Moves the wizard on to step 4 after the choice has been stored.
            MessagingCenter.Send<object, int>(this, "ShowContent", 4);
		}

        void NextStep(int i)
        {
            MessagingCenter.Send<object, int>(this, "ShowContent", i);
        }

	}
}
