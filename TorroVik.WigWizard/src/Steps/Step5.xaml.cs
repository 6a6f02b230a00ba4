/*
 * Offers the electrode diameters that fit the choices from earlier steps, including the gas picked
 * in Step4. StartView narrows the synergic lines by machine name and keeps those matching
 * material, seam type, material thickness, filler diameter and gas from the WigModel binding
 * context. It shows one button per distinct diameter, labelled in millimetres or through an inch
 * conversion, and a pick stores the diameter and requests screen 6.
 */
using System;
using System.Collections.Generic;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Enums;
using TorroVik.Utils.Extensions;
using TorroVik.Utils.Resources;
using TorroVik.Utils.SynergicLines.Wig;
using TorroVik.WigWizard.Helper;
using TorroVik.WigWizard.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.WigWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step5 : ContentView
    {
        /// <summary>
        /// Set once in the constructor, so a later change to the unit setting only shows in a new
        /// Step5 instance.
        /// </summary>
        private bool isMetrisch;

        public Step5()
        {
            InitializeComponent();

            // True only when the stored property is exactly the string "true"; any other string or
            // a non-string value selects the inch labels.
            isMetrisch = Application.Current.Properties["SettingIsMetric"] as string == "true";

            Back5.Clicked += (d, e) =>
            {
                NextStep(4);
            };
        }

        internal void StartView(List<WigSynergicLine> synergicLines)
        {
            // These are the same machine filters as in Step4; they also edit the caller's list in
            // place.
            if (((WigModel)BindingContext).SqName == "TT 230i")
            {
                synergicLines.RemoveAll(item => item.polarity == "AC");
            }
            if (((WigModel)BindingContext).SqName == "MW 190")
            {
                synergicLines.RemoveAll(item => item.parameter[0].power > 190);
            }

            DiameterList.Children.Clear();

            Enum_Grundmaterial material = ((WigModel)BindingContext).Basematerial;
            Enum_Nahtform seamtype = ((WigModel)BindingContext).Seamtype;
            double materialThikness = ((WigModel)BindingContext).MaterialThickness;
            double fillerThikness = ((WigModel)BindingContext).FillerDiameter;
            string gas = ((WigModel)BindingContext).Gas;

            List<double> eDiameterList = new List<double>();

            foreach (WigSynergicLine item in synergicLines)
            {
                // The Contains check keeps the list distinct as it is built; lines with 2.4, 1.6
                // and 2.4 give 2.4, 1.6, which sorting turns into 1.6, 2.4.
                if (item.material == material
                    && item.seamtype == seamtype
                    && item.materialThikness == materialThikness
                    && item.fillerThikness == fillerThikness
                    && item.gas == gas
                    && !eDiameterList.Contains(item.electrodeDiameter))
                {
                    eDiameterList.Add(item.electrodeDiameter);
                }
            }

            eDiameterList.Sort();

            foreach (double item in eDiameterList)
            {
                ButtonFlatGray btn;
                // Metric labels show the raw number followed by AppResources.MM, for example 1.6
                // and the millimetre text; otherwise Calculations.eletrode2inch supplies the whole
                // label.
                if (isMetrisch)
                {
                    btn = new ButtonFlatGray
                    {
                        Text = item + " " + AppResources.MM
                    };
                }
                else
                {
                    btn = new ButtonFlatGray
                    {
                        Text = Calculations.eletrode2inch(item)
                    };
                }

                btn.Style = (Style)Application.Current.Resources["Button_Menu"];
                // Each iteration has its own copy of the loop variable, so each button reports its
                // own diameter and not the last one.
                btn.Clicked += (e, d) =>
                {
                    OnButtonClicked(item);
                };
                DiameterList.Children.Add(btn);
            }
        }

        private void OnButtonClicked(double d)
        {
            ((WigModel)BindingContext).Elektrodendurchmesser = d;

            MessagingCenter.Send<object, int>(this, "ShowContent", 6);
        }

        private void NextStep(int i)
        {
            MessagingCenter.Send<object, int>(this, "ShowContent", i);
        }
    }
}
