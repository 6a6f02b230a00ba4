/*
 * Shows and edits the saved list of search addresses on a pushed page, while the list itself is
 * held in the view model. Addresses come from the text field, which is checked as the user types,
 * or from a QR scan that fills the field. Adding and both delete paths go through the view model,
 * which keeps the list sorted and stored.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Torvavel.MCUConnect.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvavel.MCUConnect.UI
{
    public partial class NetworkSearchOptions : ContentPage
    {
        private readonly NetworkSearchOptionsModel viewModel;

        /// <summary>
        /// Takes the machine-selection view model so that the page edits the same address list its
        /// searches read through NetworkSearchAddresses.
        /// </summary>
        internal static Task ShowNetworkSearchOptions(MachineSelectViewModel viewModel, Page currentPage, ControlTemplate controlTemplate)
        {
            var networkSearchOptions = new NetworkSearchOptions(viewModel, controlTemplate);
            return currentPage.Navigation.PushAsync(networkSearchOptions);
        }

        #region Lifecycle

        private NetworkSearchOptions(NetworkSearchOptionsModel viewModel, ControlTemplate controlTemplate)
        {
            InitializeComponent();
            // A null template keeps the page's default.
            if (controlTemplate != null)
            {
                ControlTemplate = controlTemplate;
            }
            BindingContext = this.viewModel = viewModel;
        }

        #endregion Lifecycle

        #region View handlers

        private async void Handle_Help_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert(MachineSelectResources.SpecifyMachineAddresses, MachineSelectResources.EnterAListOfIPAddresses, MachineSelectResources.GotIt);
        }

        private async void Handle_ScanQR_Clicked(object sender, EventArgs e)
        {
            try
            {
                var ip = await QRIPScanner.ScanIP();
                // Null means the scan returned no text. The field is filled, but the address is
                // not added until the user taps +.
                if (ip != null)
                {
                    NewAddress.Text = ip.ToString();
                }
            }
            catch (FormatException)
            {
                await DisplayAlert(MachineSelectResources.IPAddress, MachineSelectResources.UnalbeToParseIPAddress, MachineSelectResources.GotIt);
            }
        }

        private void Handle_Delete(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            viewModel.RemoveIPAddress(((NetworkSearchOptionsModel.ReadableIPAddress)mi.CommandParameter).Address);
        }

        /// <summary>
        /// Any parse or add failure shows the same alert and leaves the text in place. The field
        /// clears on success, including when the address was already listed and nothing is added.
        /// </summary>
        private async void Handle_NewAddressAdd(object sender, EventArgs e)
        {
            try
            {
                IPAddress newIP = IPAddress.Parse(NewAddress.Text);
                viewModel.AddIPAddressToNetworkSearchMask(newIP);
                NewAddress.Text = "";
            }
            catch
            {
                await DisplayAlert(MachineSelectResources.IPAddress, MachineSelectResources.UnalbeToParseIPAddress, MachineSelectResources.GotIt);
            }
        }

        private void Handle_NewAddressChanged(object sender, TextChangedEventArgs e)
        {
            string text = NewAddress.Text;
            if (text.Length == 0)
            {
                AddButton.IsEnabled = false;
                ParseWarning.IsVisible = false;
            }
            else
            {
                // Requiring four dot-separated parts keeps shorthand forms that IPAddress.Parse
                // accepts, such as 10.1, from enabling the button. For example, 10.0.0 gives three
                // parts and shows the warning.
                var split = text.Split('.');
                bool parsed = false;
                if (split.Length == 4)
                {
                    try
                    {
                        var tryIP = IPAddress.Parse(text);
                        parsed = true;
                    }
                    catch
                    {
                        parsed = false;
                    }
                }
                AddButton.IsEnabled = parsed;
                if (!parsed)
                {
                    ParseWarning.Text = String.Format(MachineSelectResources.IPAddressIsNotValid, text);
                }
                ParseWarning.IsVisible = !parsed;
            }
        }

        /// <summary>
        /// Tapping a row toggles its delete button and hides every other one. Clearing the
        /// selection lets the same row be tapped again, and the null selection this raises is
        /// ignored.
        /// </summary>
        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selected = e.SelectedItem as NetworkSearchOptionsModel.ReadableIPAddress;
            if(selected != null)
            {
                foreach (var item in viewModel.IPListItems)
                {
                    if (item != selected)
                    {
                        item.Deleteable = false;
                    }
                }
                selected.Deleteable = !selected.Deleteable;
            }
            IPList.SelectedItem = null;
        }

        private void Handle_DeleteButton(object sender, EventArgs e) 
        {
            Element elemet = sender as Element;
            // Walks up the parent chain to the ViewCell, whose binding context is the row's
            // address.
            for(; (elemet != null) && !(elemet is ViewCell); elemet = elemet.Parent)
            {
            }
            ViewCell listViewItem = elemet as ViewCell;
            if (listViewItem != null)
            {
                if (listViewItem.BindingContext is NetworkSearchOptionsModel.ReadableIPAddress readableIP)
                {
                    viewModel.RemoveIPAddress(readableIP.Address);
                }
            }
        }

        #endregion View handlers
    }
}
