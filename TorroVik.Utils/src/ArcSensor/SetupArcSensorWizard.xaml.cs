/*
 * Hosts a step-by-step ArcSensor setup wizard whose state lives in a model built from the machine
 * connection. Each step view is bound to its matching part of that model, and the button handlers
 * forward to the model's step methods. When the page leaves its parent it raises Closed, and its
 * owner is expected to call Dispose, which releases the model once.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using Torvavel.MCUConnect.UI;
using TorroVik.Utils.Resources;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorroVik.Utils.CustomViews;

namespace TorroVik.Utils.ArcSensor
{
    public partial class SetupArcSensorWizard : ContentPage, IDisposable
    {
       
        /// <summary>
        /// Shared by the page and the status bar, while each step view gets its own section of it.
        /// </summary>
        private readonly SetupArcSensorWizardModel model;

        private bool disposedValue;

        public event EventHandler<EventArgs> Closed;

        public SetupArcSensorWizard(MachineConnection machineConnection)
        {
            InitializeComponent();
            BindingContext = model = new SetupArcSensorWizardModel(machineConnection, Navigation);
            StatusBar.BindingContext = model;
            SetupLocale.BindingContext = model.SetupLocale;
            SetupLan.BindingContext = model.SetupLan;
            SetupTime.BindingContext = model.SetupTime;
            SetupWlan.BindingContext = model.SetupWlan;
            SetupRCompesation.BindingContext = model.SetupRCompensation;
            SetupWireType.BindingContext = model.SetupWireType;
            SetupFinish.BindingContext = model.SetupFinish;

            // Sets the model up for an ArcSensor with autoconnect, after all bindings are in
            // place.
            model.IsArcSensor = true;
            model.ShouldAutoconnect = true;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Removal from navigation is reported through Closed so the owner can dispose this
            // page.
            if (Parent == null)
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// disposedValue turns repeated calls into no-ops, and the model is disposed only on the
        /// disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    model.Dispose();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// With no finalizer shown, disposal always takes the disposing path.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
        }

        private void PreviousStep_Pressed(object sender, EventArgs eventArgs)
        {
            model.PreviousStep();
        }

        private void NextStep_Pressed(object sender, EventArgs eventArgs)
        {
            model.NextStep();
        }

        private void Close_Pressed(object sender, EventArgs eventArgs)
        {
            // The pop is not awaited; once the page is removed, OnParentSet raises Closed.
            Navigation.PopAsync();
        }
    }
}
