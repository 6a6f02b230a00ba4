/*
 * Lists the gases available for the settings chosen so far and lets the user pick one. StartView
 * narrows the synergic lines by machine name, keeps those matching the base material, seam type,
 * material thickness and filler diameter held in the WigModel binding context, and shows one
 * button per distinct gas. A pick stores the gas on the model and requests screen 5 through
 * MessagingCenter.
 */
using System;
using System.Collections.Generic;
using TorroVik.Utils.Enums;
using TorroVik.Utils.SynergicLines.Wig;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Extensions;
using TorroVik.WigWizard.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.WigWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step4 : ContentView
    {
        public Step4()
        {
            InitializeComponent();

            // Going back requests screen 3 with the same "ShowContent" message used to move
            // forward.
            Back4.Clicked += (d, e) =>
            {
                NextStep(3);
            };
        }

        /// <summary>
        /// The RemoveAll calls change the caller's list in place, so the passed-in list stays
        /// narrowed after this returns.
        /// </summary>
        internal void StartView(List<WigSynergicLine> synergicLines)
        {
            if (((WigModel)BindingContext).SqName == "TT 230i")
            {
                synergicLines.RemoveAll(item => item.polarity == "AC");
            }
            if (((WigModel)BindingContext).SqName == "MW 190")
            {
                synergicLines.RemoveAll(item => item.parameter[0].power > 190);
            }

            // Clearing first stops buttons from an earlier call piling up when this step is shown
            // again.
            GasList.Children.Clear();

            Enum_Grundmaterial material = ((WigModel)BindingContext).Basematerial;
            Enum_Nahtform seamtype = ((WigModel)BindingContext).Seamtype;
            double materialThikness = ((WigModel)BindingContext).MaterialThickness;
            double fillerThikness = ((WigModel)BindingContext).FillerDiameter;

            List<string> gasMix = new List<string>();

            foreach (WigSynergicLine item in synergicLines)
            {
                if (item.material == material
                    && item.seamtype == seamtype
                    && item.materialThikness == materialThikness
                    && item.fillerThikness == fillerThikness)
                {
                    string gas = item.gas;

                    // Several lines can share one gas, so repeats are skipped; matching lines with
                    // gases B, A, B give the list B, A, which sorting turns into A, B.
                    if (!gasMix.Contains(gas)) gasMix.Add(gas);
                }
            }

            gasMix.Sort();

            foreach (string text in gasMix)
            {
                var btnX = new ButtonFlatGray
                {
                    Text = text
                };

                btnX.Style = (Style)Application.Current.Resources["Button_Menu"];
                // C# gives each foreach iteration its own copy of the loop variable, so each
                // button passes its own gas name and not the last one.
                btnX.Clicked += (d, e) =>
                {
                    OnButtonClicked(text);
                };
                GasList.Children.Add(btnX);
            }
        }

        private void OnButtonClicked(string x)
        {
            ((WigModel)BindingContext).Gas = x;

            MessagingCenter.Send<object, int>(this, "ShowContent", 5);
        }

        private void NextStep(int i)
        {
            MessagingCenter.Send<object, int>(this, "ShowContent", i);
        }
    }
}
