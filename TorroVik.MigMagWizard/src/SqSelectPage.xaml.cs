/*
 * Lets the user pick a device model by button, opening a WizardPage for that model string, or view
 * an HTML info page per model. Opening a saved solution depends on login state: a logged-in user
 * gets a ProjektmanagerPage whose openFile event deserializes the chosen file into a MigMagModel
 * and opens a WizardPage with it. Otherwise the user is asked to log in, or, if local files exist,
 * may work offline. A finished login runs the open-solution handler again. Every push checks the
 * type of the top page so repeated taps don't stack duplicate pages.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PCLStorage;
using TorroVik.IAM;
using TorroVik.MigMagWizard.Model;
using TorroVik.Projektmanager;
using TorroVik.Projektmanager.Helper;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Firebase;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.MigMagWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SqSelectPage : ContentPage
    {
        public SqSelectPage()
        {
            InitializeComponent();

            // Log statistics about the start of the MigMag wizard
            FirebaseAnalytics.LogStartMSGwizard();

            // Events
            B_320i.Clicked += (a, b) => { OnButtonClicked("TPS 320i"); };
            // Each model string goes both to the analytics call and to the WizardPage, so the two
            // always see the same value.
            B_400i.Clicked += (a, b) => { OnButtonClicked("TPS 400i"); };
            B_400iADV.Clicked += (a, b) => { OnButtonClicked("TPS 400i adv"); };
            B_500i.Clicked += (a, b) => { OnButtonClicked("TPS 500i"); };
            B_600i.Clicked += (a, b) => { OnButtonClicked("TPS 600i"); };
            B_Unbekannt.Clicked += (a, b) => { OnButtonClicked(AppResources.Unbekannt); };

            tap320i_info.Tapped += (a, b) => { OpenHtmlPage(AppResources.TPS_html_title, AppResources.TPS_320i_html, "TPS 320i"); };
            tap400i_info.Tapped += (a, b) => { OpenHtmlPage(AppResources.TPS_html_title, AppResources.TPS_400i_html, "TPS 400i"); };
            tap400i_adv_info.Tapped += (a, b) => { OpenHtmlPage(AppResources.TPS_html_title, AppResources.TPS_400i_adv_html, "TPS 400i adv"); };
            tap500i_info.Tapped += (a, b) => { OpenHtmlPage(AppResources.TPS_html_title, AppResources.TPS_500i_html, "TPS 500i"); };
            tap600i_info.Tapped += (a, b) => { OpenHtmlPage(AppResources.TPS_html_title, AppResources.TPS_600i_html, "TPS 600i"); };
        }

        void OpenHtmlPage(string html_title, string html_content, string analytics)
        {
            // Skips the push when an HTML_Page is already on top; an empty stack also allows the
            // push, and analytics is logged only when a page is actually pushed.
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(HTML_Page))
            {
                FirebaseAnalytics.LogShowInformation(analytics);
                Navigation.PushAsync(new HTML_Page(html_title, html_content), false);
            }
        }

        void OnButtonClicked(string sq)
        {
            // Same top-of-stack guard as OpenHtmlPage, here against a WizardPage already on top,
            // e.g. from a double tap.
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(WizardPage))
            {
                FirebaseAnalytics.LogSelectedSQ(sq);
                Navigation.PushAsync(new WizardPage(sq), false);
            }
        }

        async void OpenSolution_Activated(object sender, EventArgs e)
        {
            // If user is logged in, then we can open Projektverwaltung
            if (TorvavelIAM.IsUserLoggedIn)
            {
                // The openFile handler is attached before the page is pushed, so a file picked
                // there reaches openAppAsync.
                var projManager = new ProjektmanagerPage(AppResources.ProjektverwaltungÖffnen, Enum_DataType.MigMagWizardProject, AppResources.InfoFileverwaltungÖffnen_MigMagWizard);
                projManager.openFile += openAppAsync;
                pushNewPage(typeof(ProjektmanagerPage), projManager);
            }
            // If user has logged in before but is now logged out, then she/he has to log in again.
            else if (Application.Current.Properties["wasLoggedIn"].ToString().ToLower() == "true") 
            {
                await UserHasToLoginAgainAsync();
            }
            // If user has not logged in but has a file on the device, then she/he can either work offline or login
            else if (((await (await PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync("MigMagFolder", PCLStorage.CreationCollisionOption.OpenIfExists)).GetFilesAsync()).Count > 0))
            {
                await UserCanLoginOrWorkOffline();
            }
            // If user is new, then she/he has to login
            else 
            {
                await UserHasToLoginAgainAsync();
            }
        }

        private async Task UserCanLoginOrWorkOffline()
        {
            // Give the user information about the possibility to login and therefore prevent file losses.
            if (await PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(AppResources.Login, AppResources.StandardLoginInfo + "<br><br>" + AppResources.AskAccount + "<br>" + AppResources.RegistrationLinkWithAltText + "<br>", AppResources.Login, AppResources.WorkOffline, AppResources.RegistrationLink))
            {
                // Login
                TorvavelIAM.Login();
                // LoginFinished removes itself when it runs, so each prompt leaves at most one
                // pending handler after completion.
                AuthenticationState.Authenticator.Completed += LoginFinished;
            }
            // Work offline
            else
            {
                // Offline choice opens the local OpenSolutionPage without a login.
                pushNewPage(typeof(OpenSolutionPage), new OpenSolutionPage());
            }
        }

        private async Task UserHasToLoginAgainAsync()
        {
            // Give the user information about the possibility to login and therefore prevent file losses.
            if (await PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(AppResources.Login, AppResources.StandardLoginInfo + "<br><br>" + AppResources.AskAccount + "<br>" + AppResources.RegistrationLinkWithAltText + "<br>", AppResources.Login, AppResources.Cancel, AppResources.RegistrationLink))
            {
                // Login
                TorvavelIAM.Login();
                AuthenticationState.Authenticator.Completed += LoginFinished;
            }
        }

        private void openAppAsync(Object sender, OpenFileEventArgs e)
        {
            // Null args and files of any other data type are ignored.
            if (e != null && e.File.Type == Enum_DataType.MigMagWizardProject)
            {
                // The push is marshalled to the main thread because Xamarin.Forms navigation has
                // to run on the UI thread and the event may arrive from another thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(new WizardPage(JsonConvert.DeserializeObject<MigMagModel>(e.File.Content)), false);
                });
            }
        }

        private void LoginFinished(object sender, Xamarin.Auth.AuthenticatorCompletedEventArgs e)
        {
            // Unsubscribing first keeps later authenticator completions from calling this page
            // again.
            AuthenticationState.Authenticator.Completed -= LoginFinished;
            if (e.IsAuthenticated)
            {
                if (TorvavelIAM.IsUserLoggedIn)
                {     
                    // Rerunning the entry handler now takes its logged-in branch and opens the
                    // project manager, so the user continues where they started.
                    OpenSolution_Activated(sender, e);
                }
            }
        }

        private void pushNewPage(Type type, ContentPage page)
        {
            // Generic form of the duplicate-page guard, comparing the top page's exact runtime
            // type with the given type.
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != type)
            {
                Navigation.PushAsync(page, false);
            }
        }
    }
}
