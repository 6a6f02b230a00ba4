/*
 * Code-behind for a page that edits one WLAN entry's address settings. The constructor binds an
 * EditWlanModel built from the machine connection and SSID. Completed handlers step focus through
 * the entry fields. Save and cancel are delegated to the model, and the page closes only after a
 * successful save.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torvavel.MCUConnect;
using Torvavel.Tpsi;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.WlanDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditWlanPage : ContentPage
    {
        private EditWlanModel model;

        public EditWlanPage(MachineConnection machineConnection, string actualSSID)
        {
            InitializeComponent();
            // The handlers read the model back from BindingContext, so replacing BindingContext
            // changes what they act on.
            BindingContext = model = new EditWlanModel(machineConnection, actualSSID);

            Title = actualSSID;
        }

        #region Event handler

        private void IP_Completed(object sender, EventArgs e)
        {
            // Focus moves in the order IP, subnet mask, gateway, DNS1, DNS2.
            SubnetMaskEntry.Focus();
        }

        private void SubnetMask_Completed(object sender, EventArgs e)
        {
            StandardgatewayEntry.Focus();
        }

        private void Standardgateway_Completed(object sender, EventArgs e)
        {
            DNS1Entry.Focus();
        }

        private void DNS1_Completed(object sender, EventArgs e)
        {
            DNS2Entry.Focus();
        }

        private void DNS2_Completed(object sender, EventArgs e)
        {
            // Completing the last field saves exactly as the Save button does.
            Device.BeginInvokeOnMainThread(async () => await SaveAsync());
        }

        /// <summary>
        /// The Event Handler for Cancel Button.
        /// </summary>
        private void Cancel_Pressed(object sender, EventArgs eventArgs)
        {
            var model = BindingContext as EditWlanModel;
            // Cancel calls Load instead of saving, and the page stays open.
            model?.Load(CancellationToken.None);
        }

        /// <summary>
        /// The Event Handler for Save Button.
        /// </summary>
        private void Save_Pressed(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () => await SaveAsync());
        }

        private async Task SaveAsync()
        {
            var model = BindingContext as EditWlanModel;
            if (model != null)
            {
                // The page is popped only when Save returns true; otherwise it stays open.
                if (await model.Save(CancellationToken.None))
                    await Navigation.PopAsync();
            }
        }

        #endregion
    }
}
