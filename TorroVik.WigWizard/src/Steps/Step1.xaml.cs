/*
 * Builds the first wizard step: it drops the synergic lines that the selected machine does not
 * support, then shows one menu button per distinct base material. A click stores that material on
 * the WigModel held in BindingContext and broadcasts "ShowContent" with 2, which the wizard page
 * handles by opening the next step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroVik.Utils.Enums;
using TorroVik.Utils.SynergicLines.Wig;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.WigWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step1 : ContentView
    {
        public Step1()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Filters the caller's list in place, so the removed lines are gone for the caller too.
        /// Expects BindingContext to be a WigModel and each line to have at least one parameter
        /// entry for the power check.
        /// </summary>
        internal void StartView(List<WigSynergicLine> synergicLines)
        {
            if (((ViewModel.WigModel)BindingContext).SqName == "TT 230i")
            {
                synergicLines.RemoveAll(item => item.polarity == "AC");
            }

            if (((ViewModel.WigModel)BindingContext).SqName == "MW 190")
            {
                synergicLines.RemoveAll(item => item.parameter[0].power > 190);
            }

            ButtonList.Children.Clear();

            // Buttons appear in the order each material is first met in the list; later lines with
            // an already listed material add nothing.
            var materials = new List<Enum_Grundmaterial>();

            foreach (WigSynergicLine item in synergicLines)
            {
                if (!materials.Contains(item.material))
                {
                    materials.Add(item.material);

                    var button = new TorroVik.Utils.CustomViews.ButtonFlatGray
                    {
                        Text = item.material.ToLocalizationString(),
                        Style = (Xamarin.Forms.Style)Application.Current.Resources["Button_Menu"]
                    };
                    // The foreach variable is fresh on each pass, so each handler captures its own
                    // line's material.
                    button.Clicked += (d, e) => {
                        OnButtonClicked(item.material);
                    };

                    ButtonList.Children.Add(button);
                }
            }
        }

        private void OnButtonClicked(Enum_Grundmaterial e)
        {
            ((ViewModel.WigModel)BindingContext).Basematerial = e;
            MessagingCenter.Send<object, int>(this, "ShowContent", 2);
        }
    }

}    
