/*
 * Collects a WLAN's IP settings: completing each entry moves focus to the next, and completing the
 * last entry or pressing Save queues SaveAsync on the main thread. SaveAsync saves through the
 * AddWlanModel bound at construction and, only on success, raises OnAddWlan and pops the page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torvavel.MCUConnect;
using Xamarin.Forms;
using TorroVik.Utils.ArcSensor;
using TorroVik.Utils.CustomViews;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddWlanPage : ContentPage {
        /// <summary>
        /// Raised before the page is popped, so handlers run while it is still on the navigation
        /// stack.
        /// </summary>
        public event EventHandler<EventArgs> OnAddWlan;

        public AddWlanPage(MachineConnection machineConnection) {
            InitializeComponent();
            this.BindingContext = new AddWlanModel(machineConnection);
        }

        private void IP_Completed(object sender, EventArgs e) {
            SubnetMaskEntry.Focus();
        }
       
        private void SubnetMask_Completed(object sender, EventArgs e) {
            StandardgatewayEntry.Focus();
        }

        private void Standardgateway_Completed(object sender, EventArgs e) {
            DNS1Entry.Focus();
        }

        private void DNS1_Completed(object sender, EventArgs e) {
            DNS2Entry.Focus();
        }

        private void DNS2_Completed(object sender, EventArgs e) {
            Device.BeginInvokeOnMainThread(async () => await SaveAsync());
        }

        private void Save_Pressed(object sender, EventArgs eventArgs) {
            Device.BeginInvokeOnMainThread(async () => await SaveAsync());
        }

        private async Task SaveAsync() {
            if (!(this.BindingContext is AddWlanModel model))
                return;

            // When Save returns false the page stays open with its entries, and no event is
            // raised.
            if (await model?.Save(CancellationToken.None)) {
                OnAddWlan?.Invoke(this, EventArgs.Empty);
                await this.Navigation.PopAsync();
            }

        }
    }
}
