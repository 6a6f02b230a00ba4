/*
 * Lists the WLANs configured on a machine connection, with a ConfiguredWlanModel as binding
 * context. Tapping a row opens an edit page for that SSID. The add action opens an add page, and
 * that page's OnAddWlan event triggers a delayed reload that marks the model as changed. When this
 * page disappears with that mark set, the mark is cleared and OnWlanChanged is raised.
 */
using System;
using System.Threading.Tasks;
using Torvavel.MCUConnect;
using TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.WlanDetail;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguredWlanPage : ContentPage
    {
        ConfiguredWlanModel model;

        public event EventHandler<EventArgs> OnWlanChanged;

        /// <summary>
        /// Blocks repeated taps: it goes false before EditWlanPage is pushed and true again once
        /// PushAsync completes, so taps during navigation are ignored.
        /// </summary>
        bool isClickable;

        public ConfiguredWlanPage(MachineConnection machineConnection)
        {
            this.isClickable = true;
            InitializeComponent();

            this.BindingContext = this.model = new ConfiguredWlanModel(machineConnection, this.Navigation);
            this.lstView.ItemTapped += async (sender, e) =>
            {
                if (this.isClickable)
                {
                    this.isClickable = false;

                    var selectedItem = e.Item as ConfiguredWlan;
                    // Clearing the selection lets the same row be tapped again later.
                    this.lstView.SelectedItem = null;

                    await this.Navigation.PushAsync(new EditWlanPage(this.model.MachineConnection, selectedItem.SSID));

                    this.isClickable = true;
                }
            };
        }

        async void AddWlan_Activated(object sender, EventArgs e)
        {
            var page = new AddWlanPage(this.model.MachineConnection);
            page.OnAddWlan += this.reload; ;
            await this.Navigation.PushAsync(page);
        }

        void reload(object sender, EventArgs e)
        {
            var model = this.BindingContext as ConfiguredWlanModel;
            if (model != null)
            {
                Device.BeginInvokeOnMainThread(async () => {
                    // The reload waits 500 ms before Load, and sets the changed mark only after
                    // Load finishes.
                    await Task.Delay(500);
                    await model?.Load(System.Threading.CancellationToken.None);
                    model.isSomethinChanged = true;
                });
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            var model = this.BindingContext as ConfiguredWlanModel;
            if (model != null && model.isSomethinChanged)
            {
                // Resetting the mark first means listeners are told once per batch of changes.
                model.isSomethinChanged = false;
                OnWlanChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
