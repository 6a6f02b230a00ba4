/*
 * Provides the side-menu command that hides the menu, resets the detail navigation stack to its
 * root, then opens the page matching the command parameter. It requires the main page to be a
 * MasterDetailPage whose Detail is a TorvavelNavigationPage. Parameters matching no case show an
 * alert quoting the parameter.
 */
using System;
using System.Windows.Input;
using TorroVik.CustomPages;
using TorroVik.MigMagWizard;
using TorroVik.Settings;
using TorroVik.Utils.CustomViews;
using TorroVik.WigWizard;
using Xamarin.Forms;
using static TorroVik.Utils.Resources.AppResources;

namespace TorroVik.SideMenu
{
    public class MasterViewModel
    {
        /// <summary>
        /// Each read of this property builds a new Command; the parameter is compared against the
        /// string keys below.
        /// </summary>
        public ICommand NavigationCommand => new Command<object>(async (value) =>
        {
            MasterDetailPage masterDetailPage = Application.Current.MainPage as MasterDetailPage;
            //Pop to root and hide menu
            TorvavelNavigationPage navPage = masterDetailPage.Detail as TorvavelNavigationPage;
            masterDetailPage.IsPresented = false;
            // Popping first means each menu choice lands directly above the root, so repeated
            // picks don't stack pages.
            await navPage.Navigation.PopToRootAsync();
            //Then navigate
            switch (value)
            {
                case "1":
                    await navPage.PushAsync(new SqSelectPage(), false);
                    break;
                case "2":
                    await navPage.PushAsync(new WigSqSelectPage(), false);
                    break;
                case "WebInterface":
                    // Pushes a machine picker; choosing a machine pushes a browser and removes the
                    // picker.
                    await TorvavelNavigationPage.ShowWebInterfaceAsync(navPage.Navigation);
                    break;
                case "5":
                    await navPage.PushAsync(new SettingsPage(), false);
                    break;
                case "6":
                    await navPage.PushAsync(new HTML_Page(Impressum, Impressum_html), false);
                    break;
                case "Disclaimer":
                    await navPage.PushAsync(new HTML_Page(Disclaimer, disclaimer_v1_html), false);
                    break;
                default:
                    await navPage.DisplayAlert("TODO", $"Not implemented...(CommandParameter=\"{value}\")", "Ok");
                    break;
            }
        });
    }
}
