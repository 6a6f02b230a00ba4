/*
 * Code-behind for a page that lists machines on the local network and reports the user's choice
 * through the MachineSelected event. The constructor builds the XAML, optionally applies a
 * caller-supplied control template, and sets a MachineSelectViewModel, built with a service
 * filter, as the binding source for the list. Appearing turns the view model's auto update on and
 * disappearing turns it off. A machine can be chosen by tapping a row or by scanning a QR code; a
 * scanned address is accepted only after a single TCP scan gets a reply from it. Closed is raised
 * once the page loses its parent.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvavel.MCUConnect.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MachineSelect 
    {
        /// <summary>
        /// Kept so it can be handed on to the search options page; it is null when the caller gave
        /// no template.
        /// </summary>
        private readonly ControlTemplate userdefinedControlTemplate;
        #region parameterless Constructor
        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public MachineSelect() : this(null,MachineServices.All)
        {

        }
        #endregion
        #region Constructor with Contol Template
        /// <summary>
        /// Constructor
        /// set Control Template
        /// </summary>
        /// <param name="controlTemplate">Control Template</param>
        public MachineSelect(ControlTemplate controlTemplate, MachineServices serviceFilter)
        {
            InitializeComponent();

            // Only a given template replaces the page's ControlTemplate; otherwise the page keeps
            // the template it already has.
            if (controlTemplate is not null)
            {
                userdefinedControlTemplate = controlTemplate;
                ControlTemplate = userdefinedControlTemplate;
            }
            else
            {
                userdefinedControlTemplate = null;
            }

            // The XAML bindings ListViewItems, ManualUpdateCommand and IsUpdateing resolve against
            // this view model. ShowActivityIndicator also uses it, so it must not be set before
            // this line.
            BindingContext = viewModel = new MachineSelectViewModel(serviceFilter);
        }
        #endregion


        /// <summary>
        /// The object with with the paired ViewModel
        /// </summary>
        private MachineSelectViewModel viewModel
        {
            get;
            set;
        }


        #region Event to Notify About Selection
        public event EventHandler<MachineSelectEventArgs> MachineSelected;
        #endregion

        #region Event raised when this page is closed
        public event EventHandler<EventArgs> Closed;
        #endregion



        #region Toggeling the Activity Indicatior
        /// <summary>
        /// Toggle the Indicator
        /// </summary>
        public bool ShowActivityIndicator
        {
            get
            {
                return Indicator.IsRunning;
            }
            // Turning the indicator on disables the list and stops auto update. Turning it off
            // re-enables the list but leaves auto update as it is, so callers such as OnAppearing
            // switch auto update back on themselves.
            set
            {
                MachinesListView.IsEnabled = !value;
                if (value == true)
                {
                    viewModel.EnableAutoUpdate = false;
                }
                Entertainer.ShowActivityIndicator(Indicator, value);
            }
        }
        #endregion

        #region XAML Overrides
        /// <summary>
        /// This Page is fires up the update Mechanism
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears any indicator left over from an earlier visit and re-enables the list before
            // auto update resumes.
            ShowActivityIndicator = false;
            viewModel.EnableAutoUpdate = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ShowActivityIndicator = false;
            viewModel.EnableAutoUpdate = false;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // OnParentSet runs whenever Parent changes, so Closed fires only on removal (Parent
            // null), not when the page is attached.
            if (Parent == null)
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion


        #region Select a Machine
        /// <summary>
        /// Event Handler for the list item tapped event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Deselect the tapped item
            ((ListView)sender).SelectedItem = null;

            // The selection is cleared for any tapped item, but only connection items raise
            // MachineSelected; other item types are ignored.
            if (e.Item is MachineSelectViewModel.MachineConnectionListViewItem connectionListViewItem)
            {
                MachineConnection selectedConnection = connectionListViewItem.Connection;
                MachineSelected?.Invoke(this, new MachineSelectEventArgs(selectedConnection));
            }
        }
        #endregion

        #region Cancel the Machine List Update
        /// <summary>
        /// Cancel the current update
        /// </summary>
        public void CancelCurrentUpdate()
        {
            viewModel.CancelCurrentUpdate();
        }
        #endregion


        #region Search Options
        private async void Handle_SearchOptions_Clicked(object sender, EventArgs e)
        {
            await SearchOptions();
        }
        private async System.Threading.Tasks.Task SearchOptions()
        {
            // Passes the stored template, which is null when the constructor got none.
            await NetworkSearchOptions.ShowNetworkSearchOptions(viewModel, this, userdefinedControlTemplate);
        }
        #endregion


        #region QR Scan
        private async void Handle_ScanQR_Clicked(object sender, EventArgs e)
        {
            await ScanQR();
        }
        private async System.Threading.Tasks.Task ScanQR()
        {
            try
            {
                // A null result means no address was scanned, and the page then does nothing.
                System.Net.IPAddress qrScan = await QRIPScanner.ScanIP();
                if (qrScan is not null)
                {
                    using System.Threading.CancellationTokenSource cancelUpdating = new();
                    MachineConnectionParameterset connectionParameterset = null;
                    // The callback stores the reported parameter set and cancels the token to end
                    // the scan. Success needs both a true result and a captured parameter set.
                    if (await TCP.TCPMachineScanner.SingleScanAsync(qrScan, newParameterset =>
                    {
                        connectionParameterset = newParameterset;
                        cancelUpdating.Cancel();
                    }, cancelUpdating.Token) && connectionParameterset is not null)
                    {
                        _ = DateTime.Now;
                        // Adds the scanned address to the view model's search mask.
                        viewModel.AddIPAddressToNetworkSearchMask(qrScan);
                        // Builds a connection from the reported name and ID and attaches the
                        // parameter set, then raises the same event a tapped row raises.
                        MachineConnection connection = new(connectionParameterset.MachineName, connectionParameterset.MachineID);
                        connection.AddConnectionParameterset(connectionParameterset);
                        MachineSelected?.Invoke(this, new MachineSelectEventArgs(connection));
                    }
                    else
                    {
                        // Reached when the scan returns false or reports no parameter set; the
                        // message includes the scanned address.
                        await DisplayAlert(
                                            Torvavel.MCUConnect.Resources.MachineSelectResources.IPAddress, 
                                            string.Format(Torvavel.MCUConnect.Resources.MachineSelectResources.AMachineWithTheAddress0CloudNotBeFound, qrScan), 
                                            Torvavel.MCUConnect.Resources.MachineSelectResources.GotIt
                                          );
                    }
                }
            }
            catch (FormatException)
            {
                // Shown when the scan or probe throws a FormatException.
                await DisplayAlert(
                                    Torvavel.MCUConnect.Resources.MachineSelectResources.IPAddress, 
                                    Torvavel.MCUConnect.Resources.MachineSelectResources.UnalbeToParseIPAddress, 
                                    Torvavel.MCUConnect.Resources.MachineSelectResources.GotIt
                                  );
            }
        }

        #endregion

    }

}
