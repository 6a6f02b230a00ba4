/*
 * Shows a Xamarin.Forms page for editing an R compensation setup over a machine connection. The
 * constructor builds the model from the connection, binds the page to it and a child view to its
 * SetupRCompensation, then turns on arc sensor mode and autoconnect. Ok saves the setup and then
 * pops the page, while Cancel pops it without saving.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorroVik.Utils;
using Xamarin.Essentials;
using Torvavel.MCUConnect;
using System.Threading;

namespace TorroVik.Utils.ArcSensor.SingleViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleViewRCompesation : ContentPage, IDisposable
    {
        readonly SingleViewRCompesationModel model;
        bool disposedValue = false;
        public SingleViewRCompesation(MachineConnection machineConnection)
        {
            InitializeComponent();

            BindingContext = model = new SingleViewRCompesationModel(machineConnection);

            // The child view binds to the setup object rather than the page model, so its bindings
            // resolve against that setup.
            SetupRCompesation.BindingContext = model.SetupRCompensation;

            // essential for hooking up base to derived class.
            this.model.IsArcSensor = true;
            this.model.ShouldAutoconnect = true;
        }

        public event EventHandler<EventArgs> Closed;

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null Parent means the page was removed from its parent, so Closed subscribers
            // learn it has gone.
            if (Parent == null)
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        void Cancle_Pressed(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopAsync();
            });
        }
        void Ok_Pressed(object sender, EventArgs eventArgs)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The save is awaited before the pop, so if it throws, the page is not popped.
                await model.SetupRCompensation.Save(CancellationToken.None);

                await Navigation.PopAsync();
            });
        }

        // dispose design pattern
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes every call after the first do nothing, so the model is disposed
            // at most once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    model.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }

    }
}
