/*
 * Shows a wire-type setup page bound to a model built from the machine connection, with the nested
 * SetupWireType view bound to the model's sub-model. Cancel only pops the page, while OK saves the
 * sub-model and then pops, both on the main thread. Leaving the navigation tree raises Closed, and
 * Dispose releases the model once.
 */
using System;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor.SingleViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleViewWireType : ContentPage, IDisposable
    {
        private readonly SingleViewWireTypeModel model;

        public SingleViewWireType(Torvavel.MCUConnect.MachineConnection machineConnection)
        {
            InitializeComponent();

            // One instance serves as both the page's binding context and the field the handlers
            // use, so they share state.
            BindingContext = model = new SingleViewWireTypeModel(machineConnection);
            SetupWireType.BindingContext = model.SetupWireType;

            // only needed for autoconnect
            model.IsArcSensor = true;
            model.ShouldAutoconnect = true;
        }

        private void Cancle_Pressed(object sender, EventArgs eventArgs) =>
            Device.BeginInvokeOnMainThread(async () => await Navigation.PopAsync());

        private void Ok_Pressed(object sender, EventArgs eventArgs) => 
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The pop waits for the save, so the page stays open until saving finishes.
                await model.SetupWireType.Save(default);
                await Navigation.PopAsync();
            });

        public event EventHandler<EventArgs> Closed;

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Parent becomes null when the page is removed, and that is what raises Closed.
            if (Parent == null) {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        #region IDisposable Support

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // This flag turns repeated Dispose calls into no-ops.
            if (!disposedValue) {
                if (disposing) {
                    model.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose() => Dispose(true);
        #endregion
    }
}
