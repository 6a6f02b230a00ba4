/*
 * Base of the view models that talk to a device over SpeedNet: with ShouldAutoconnect and a
 * MachineConnection it opens a session with the device certificate (the ArcSensor's control unit
 * when IsArcSensor is set), reports the connection state and the status bar text, and raises
 * ConnectionStateChanged after each change.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using SpeedNetTypesCSharp.Devices;
using Xamarin.Forms;

namespace Torvavel.MCUConnect.SpeedNetSupport
{
    public class SpeedNetModel : INotifyPropertyChanged, IDisposable
    {
        private MachineConnection machineConnection;
        private bool shouldAutoconnect;
        /// <summary>
        /// Autoconnect checks this so that a property set during a running attempt does not start a
        /// second one. It is cleared before OnConnectionStateChangedAsync runs, so a handler that
        /// sets properties can start a new attempt.
        /// </summary>
        private bool connecting;
        /// <summary>
        /// Keeps the reservation from GetTCPEndPoint for as long as the SCU session is open. It is
        /// released on a failed connect or in Dispose.
        /// </summary>
        private IDisposable endPointReservation;
        private ConnectionState actualConnectionState = ConnectionState.NotConnected;
        private string footerText = "";

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler ConnectionStateChanged;

        public MachineConnection MachineConnection
        {
            get => machineConnection;
            // Every assignment tries to autoconnect. While an SCU is open, a new connection does
            // not reconnect, because Autoconnect requires SCU == null.
            set
            {
                machineConnection = value;
                FirePropertyChanged();
                Autoconnect();
            }
        }

        public string MachineID => MachineConnection?.ID;

        public bool IsArcSensor { get; set; }

        public bool ShouldAutoconnect
        {
            get => shouldAutoconnect;
            set
            {
                shouldAutoconnect = value;
                Autoconnect();
            }
        }

        /// <summary>The ArcSensor's control unit while a session is open.</summary>
        public Steuerungseinheit_SCU SCU { get; private set; }

        /// <summary>
        /// SCU raises no change of its own. The ActualConnectionState setter therefore raises
        /// IsConnected as well.
        /// </summary>
        public bool IsConnected => SCU != null;

        public ConnectionState ActualConnectionState
        {
            get => actualConnectionState;
            private set
            {
                actualConnectionState = value;
                FirePropertyChanged();
                FirePropertyChanged(nameof(IsConnected));
            }
        }

        public string FooterText
        {
            get => footerText;
            set
            {
                footerText = value;
                FirePropertyChanged();
            }
        }

        private void Autoconnect()
        {
            // All five conditions must hold. IsArcSensor is a plain property that calls no
            // Autoconnect, so it must be set before MachineConnection or ShouldAutoconnect for an
            // attempt to start.
            if (ShouldAutoconnect && IsArcSensor && MachineConnection != null && SCU == null && !connecting)
                Device.BeginInvokeOnMainThread(async () => await ConnectAsync());
        }

        private async Task ConnectAsync()
        {
            connecting = true;
            ActualConnectionState = ConnectionState.Connecting;
            try
            {
                // The reservation stays in the field after this method, so the endpoint is kept
                // while the SCU session lasts.
                endPointReservation = MachineConnection.GetTCPEndPoint(MachineConnection.DefaultSpeedNetPort, out IPEndPoint endPoint);
                SCU = await Steuerungseinheit_SCU.ConnectAsync(endPoint, MobileDeviceCertificate.Certificate.CertificateString, CancellationToken.None);
                // This reports WLAN when the machine offers direct TCP and Bluetooth otherwise.
                // For example, Services = TCPdirect | TCPoverBT gives WLAN.
                ActualConnectionState = (MachineConnection.Services & MachineServices.TCPdirect) != 0 ? ConnectionState.WLAN : ConnectionState.Bluetooth;
            }
            catch (Exception e)
            {
                MCUDebug.WriteLine($"SpeedNet connection failed: {e.Message}");
                endPointReservation?.Dispose();
                endPointReservation = null;
                // An IOException is shown as Unpaired, just as RefreshIsPairedAsync treats an
                // IOException as not paired. Every other failure gives NotConnected.
                ActualConnectionState = e is System.IO.IOException ? ConnectionState.Unpaired : ConnectionState.NotConnected;
            }
            connecting = false;
            await OnConnectionStateChangedAsync();
        }

        protected virtual async Task OnConnectionStateChangedAsync()
        {
            // The footer shows the connection's Name while connected, else "".
            FooterText = await SpeedNetBasedModel.StatusBarTextAsync(MachineConnection, IsConnected, null);
            ConnectionStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// CallerMemberName fills in the name of the calling property when none is passed.
        /// </summary>
        protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// The session is closed before the endpoint reservation is released. No PropertyChanged or
        /// ConnectionStateChanged is raised here, and ActualConnectionState keeps its last value.
        /// </summary>
        public void Dispose()
        {
            SCU?.Dispose();
            SCU = null;
            endPointReservation?.Dispose();
            endPointReservation = null;
        }
    }
}
