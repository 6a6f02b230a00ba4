/*
 * Hosts the R compensation wizard step: the calculation button pushes a calculator page, whose
 * CalcPressed event writes its result into the Resistance field.
 */
using System;
using TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.RCompensationDetail;
using TorroVik.Utils.CustomViews;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupRCompesation : ContentView
    {
        public SetupRCompesation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Blocks re-entry while a push is awaited and is set back to true once PushAsync returns.
        /// </summary>
        bool isClickable = true;

        async void OnClickCalculation(object sender, EventArgs args)
        {
            if (isClickable == true)
            {
                isClickable = false;//neue Page wird zweimal geöffnet
                // Any other binding context makes the click do nothing.
                if (BindingContext is SetupArcSensorWizardModel.SetupRCompensationModel)
                {
                    var calc = new RCompensationCalculation();
                    calc.CalcPressed += AddNewR;
                    await Navigation.PushAsync(calc);
                }
                isClickable = true;
            }
        }

        private void AddNewR(object sender, CalcEventArgs e)
        {
            // Replaces the field text with the string the calculator reports.
            Resistance.Text = e.Data;
        }
    }
}
