/*
 * Status bar whose icon and label follow a bindable ConnectionState and a status text. Each change
 * of State loads the embedded SVG for that state and refreshes the label. NotConnected, Connecting
 * and Unpaired show fixed resource texts, and every other state shows StatusText. In Connecting,
 * hour and minute hand images are shown and rotated by a main-thread loop that ends once a later
 * state hides them. StatusBarHelper only forwards to SpeedNetBasedModel.StatusBarTextAsync.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using TorroVik.Utils.Resources;
using FFImageLoading.Svg.Forms;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.CustomViews
{
    public partial class StatusBar : StackLayout
    {
        public ConnectionState State
        {
            get
            {
                return (ConnectionState)GetValue(StateProperty);
            }
            set
            {
                if (State != value)
                {
                    SetValue(StateProperty, value);
                }
            }
        }

        public static readonly BindableProperty StateProperty =
            BindableProperty.Create("State", typeof(ConnectionState),
                typeof(StatusBar), ConnectionState.NotConnected, BindingMode.OneWay, null,
            (bindable, value, newValue) =>
            {
                // Runs only when the stored state really changes, so the default NotConnected
                // never triggers it. Image and label stay as the XAML defines them until State
                // first changes. Both are refreshed because the label text also depends on the
                // state.
                StatusBar sb = bindable as StatusBar;
                sb.SetConnectedImage();
                sb.SetStatusLabel();
            }
            );

        public string StatusText
        {
            get
            {
                return (string)GetValue(StatusTextProperty);
            }
            set
            {
                if (StatusText != value)
                {
                    SetValue(StatusTextProperty, value);
                }
            }
        }

        public static readonly BindableProperty StatusTextProperty =
            BindableProperty.Create("StatusText", typeof(string), typeof(StatusBar), null, BindingMode.OneWay, null,
            (bindable, value, newValue) =>
            {
                StatusBar sb = bindable as StatusBar;
                sb.statusText = (string)newValue;
                // In the three states with fixed texts the new text is stored but not shown until
                // State moves to Bluetooth, Wlan or another state handled by the default branch.
                sb.SetStatusLabel();
            }
            );
        
        private string statusText = "";

        /// <summary>
        /// Stops repeated entries into Connecting from starting a second rotation loop; it is only
        /// read and written on the main thread.
        /// </summary>
        private bool clockAnimating;

        public StatusBar()
        {
            InitializeComponent();
        }

        private void SetConnectedImage()
        {
            switch (State)
            {
                case ConnectionState.NotConnected:
                    // Each name must match an embedded resource of this assembly exactly.
                    ConnectedImage.Source = SvgImageSource.FromResource("TorroVik.Utils.Images.statusbar_not_connected.svg", Assembly.GetAssembly(typeof(StatusBar)));
                    break;
                case ConnectionState.Connecting:
                    ConnectedImage.Source = SvgImageSource.FromResource("TorroVik.Utils.Images.statusbar_connecting.svg", Assembly.GetAssembly(typeof(StatusBar)));
                    ConnectingImageHour.IsVisible = ConnectingImageMinute.IsVisible = true;
                    // Called after the hands are made visible, because the loop runs only while
                    // the hour hand is visible.
                    AnimateClock();
                    break;
                case ConnectionState.Unpaired:
                    ConnectedImage.Source = SvgImageSource.FromResource("TorroVik.Utils.Images.statusbar_not_paired.svg", Assembly.GetAssembly(typeof(StatusBar)));
                    break;
                case ConnectionState.Bluetooth:
                    ConnectedImage.Source = SvgImageSource.FromResource("TorroVik.Utils.Images.statusbar_bluetooth.svg", Assembly.GetAssembly(typeof(StatusBar)));
                    break;
                case ConnectionState.Wlan:
                    ConnectedImage.Source = SvgImageSource.FromResource("TorroVik.Utils.Images.statusbar_wlan.svg", Assembly.GetAssembly(typeof(StatusBar)));
                    break;
            }
            // Every other state hides the hands, and the running loop exits after finishing its
            // current step.
            if (State != ConnectionState.Connecting) {
                ConnectingImageHour.IsVisible = ConnectingImageMinute.IsVisible = false;
            }
        }

        private void SetStatusLabel()
        {
            switch (State)
            {
                case ConnectionState.NotConnected:
                    StatusLabel.Text = AppResources.StatusBarNotConnected;
                    break;
                case ConnectionState.Connecting:
                    StatusLabel.Text = AppResources.StatusBarConnecting;
                    break;
                case ConnectionState.Unpaired:
                    StatusLabel.Text = AppResources.StatusBarNotPaired;
                    break;
                default:
                    StatusLabel.Text = StatusText;
                    break;
            }
        }

        /// <summary>
        /// Each step turns the hour hand 3 degrees and the minute hand 36 degrees over 100 ms, then
        /// waits 100 ms. At 200 ms per step, the minute hand completes a turn in 10 steps (2 s) and
        /// the hour hand in 120 steps (24 s).
        /// </summary>
        private void AnimateClock() {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // The check and the set run in one main-thread callback, so two queued calls
                // cannot both start a loop.
                if (clockAnimating) return;
                clockAnimating = true;
                while(ConnectingImageHour.IsVisible) {
                    await Task.WhenAll(ConnectingImageHour.RelRotateTo(3, 100), ConnectingImageMinute.RelRotateTo(36, 100));
                    await Task.Delay(100);
                }
                clockAnimating = false;
            });
        }
    }

    public class StatusBarHelper{
		[Obsolete("This property is obsolete. Use SpeedNetBasedModel.StatusBarTextAsync instead.")]
        public static async Task<string> StatusBarText(MachineConnection machineConnection, bool isConnected, string machineName)
		{
			// Passes all three arguments through unchanged and returns the awaited text.
			return await SpeedNetBasedModel.StatusBarTextAsync(machineConnection, isConnected, machineName);
		}
    }
}
