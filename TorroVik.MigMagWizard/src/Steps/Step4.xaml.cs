/*
 * Runs one wizard step where the user picks a gas for the filler and wire diameter already held on
 * the bound MigMagModel. StartView filters the synergic lines, fills the gases list and adds one
 * button per gas. A button stores its gas on the model and requests step 5. A scanned QR code can
 * instead open an overview panel, but only if its gas is in that list, so StartView must run
 * before any scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroVik.MigMagWizard.Helper;
using TorroVik.MigMagWizard.Model;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;
using static Torvavel.Synergiclines.Synergiclines;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.NativeBarcodeScanner;
using TorroVik.Utils.CustomViews;

namespace TorroVik.MigMagWizard.Steps
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class Step4 : ContentView
    {
        /// <summary>
        /// Sorted, de-duplicated gas names for the current filler and diameter; null until
        /// StartView first runs.
        /// </summary>
        private List<string> gases;

        public Step4 ()
		{
			InitializeComponent ();

			// Steps change by sending a step number through MessagingCenter; back goes to step 3,
			// the overview buttons to step 4 or 5.
			Back4.Clicked += (a, b) => NextStep(3);
            Back4_ScanOverview.Clicked += (a, b) => NextStep(4);
            Next4_ScanOverview.Clicked += (a, b) => NextStep(5);
            TabQRFrame.Tapped += async(a, b) => await QrClicked();
		}

        private async Task QrClicked()
        {
            List<QrGas> fillerMaterials = Components.GetQRGas("Gas");
            string code = await DependencyService.Get<IQRCodeScanner>().ScanCode(true);

            if (!String.IsNullOrWhiteSpace(code))
            {
                // Only an exact key match counts, and the first matching record is used.
                int index = fillerMaterials.FindIndex(m => m.key == code);
                if (index >= 0)
                {
                    // A gas known to the QR records but used by none of the filtered synergic
                    // lines gets the combination notice instead of the overview.
                    int i = gases.FindIndex(m => m == fillerMaterials[index].fname);
                    if (i >= 0)
                    {                        
                        nextViewCustomOverview(fillerMaterials[index]);
                    }
                    else
                    {
                        await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.Info_GasFillerCombo, AppResources.Ok);
                    }                    
                }
                else
                {
                    await PopupHelper.OpenInfoAlertDialogMailAsync(AppResources.Information, AppResources.Info_NoGasInDB +
                    "<br><br>" + AppResources.Info_NoGasInDB2 +   "<br><br>" + AppResources.Info_PreMail+"<br>",AppResources.Ok,AppResources.Mail);
                }
            }
        }        

        /// <summary>
        /// Writes both pname and fname to the model, so continuing to step 5 carries the scanned
        /// product as well as its gas.
        /// </summary>
        private void nextViewCustomOverview(QrGas qrGas)
        {
            Step4_base.IsVisible = false;
            Step4_CustomOverview.IsVisible = true;

            Produzent.Text = qrGas.cname;
            Produkt.Text = qrGas.pname;
            Norm.Text = qrGas.sname;

            ((MigMagModel)BindingContext).GasProductName = qrGas.pname;
            ((MigMagModel)BindingContext).Gas = qrGas.fname;
        }

        /// <summary>
        /// Resetting the panels and GasProductName stops an earlier scan from carrying into a new
        /// pass.
        /// </summary>
        internal void StartView(List<Synergicline> synergicLines)
        {
            Step4_base.IsVisible = true;
            Step4_CustomOverview.IsVisible = false;

            ((MigMagModel)BindingContext).GasProductName = "";

            // Old buttons are removed so repeated calls do not stack them.
            ButtonStack.Children.Clear();

            var norm_en = ((MigMagModel)this.BindingContext).Filler_en;
            // One decimal with a comma, so a diameter of 1.2 becomes "1,2" to match the synergic
            // line names.
            var diameter = ((MigMagModel)this.BindingContext).DiameterMetrisch.ToString("N1").Replace('.', ',');

            IEnumerable<Synergicline> filteredSynerocLines;
            // A line matches if either of its first two material and diameter entries equals the
            // model's values; without "adv" in SqName, lines whose property contains "ADV" are
            // dropped.
            if (((MigMagModel)this.BindingContext).SqName.Contains("adv"))
            {
                filteredSynerocLines = from x in synergicLines
                                       where ((x.material[0].name == norm_en) || (x.material[1].name == norm_en))
                                       && (((x.diameter[0].name == diameter) || (x.diameter[1].name == diameter)))
                                       select x;
            }
            else
            {
                filteredSynerocLines = from x in synergicLines
                                       where ((x.material[0].name == norm_en) || (x.material[1].name == norm_en))
                                       && (((x.diameter[0].name == diameter) || (x.diameter[1].name == diameter)))
                                       && !x.property.Contains("ADV")
                                       select x;
            }

            gases = new List<string>();

            foreach (Synergicline synergicLine in filteredSynerocLines)
            {
                if (!gases.Contains(synergicLine.gas))
                {
                    gases.Add(synergicLine.gas);
                }
            }

            gases.Sort();

            foreach (string fillerMaterial in gases)
            {
				
				ButtonFlatGray button = new ButtonFlatGray() { Text = fillerMaterial, 
				Style = (Style)Application.Current.Resources["Button_Menu"] };
				// Each button's handler keeps its own gas, because a foreach variable is new on
				// every pass.
				button.Clicked += (a, b) => NextStepWithGas(5, fillerMaterial);

                ButtonStack.Children.Add(button);
            }
        }

        private void NextStep(int i)
		{
			MessagingCenter.Send<object, int> (this, "ShowContent", i);
		}

        /// <summary>
        /// Gas is set before the message is sent, so the next step sees the choice.
        /// </summary>
        private void NextStepWithGas(int i, string s)
        {
            ((MigMagModel)this.BindingContext).Gas = s;

            MessagingCenter.Send<object, int>(this, "ShowContent", i);
        }
	}
}
