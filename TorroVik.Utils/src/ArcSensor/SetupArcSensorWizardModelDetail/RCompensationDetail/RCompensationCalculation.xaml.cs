/*
 * Code-behind for a calculation page: Completed handlers move focus through four entries, Back
 * pops the page, and Calculate passes the Solution text to CalcPressed subscribers, then pops.
 */
using System;
using TorroVik.Utils.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.RCompensationDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RCompensationCalculation : ContentPage
    {
        public RCompensationCalculation()
        {
            InitializeComponent();
            // Each page instance gets a new model, so its XAML bindings start fresh on every
            // visit.
            BindingContext = new RCompensationCalculationModel();
        }

        public event EventHandler<CalcEventArgs> CalcPressed;

        /// <summary>
        /// The focus chain runs Length, CrossSection, LengthMasse, then CrossSectionMasse.
        /// </summary>
        private void Length_Completed(object sender, EventArgs e)
        {
            CrossSection.Focus();
        }

        private void LengthMasse_Completed(object sender, EventArgs e)
        {
            CrossSectionMasse.Focus();
        }

        private void CrossSection_Completed(object sender, EventArgs e)
        {
            LengthMasse.Focus();
        }

        private void CrossSectionMasse_Completed(object sender, EventArgs e)
        {
            // The last entry in the chain drops focus instead of moving on.
            CrossSectionMasse.Unfocus();
        }

        private void Back_Pressed(object sender, EventArgs eventArgs)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopAsync();
            });
        }

        private void Calculate_Pressed(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The event fires before PopAsync, so handlers run while this page is still on the
                // navigation stack.
                CalcPressed.Invoke(this, new CalcEventArgs(Solution.Text));
                await Navigation.PopAsync();
            });
        }
    }
}
