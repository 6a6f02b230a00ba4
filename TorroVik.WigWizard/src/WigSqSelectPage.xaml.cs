/*
 * Start page of a wizard where the user picks one of three model labels, or an unknown one, to
 * open a wizard page, taps an info link to open an HTML description, or opens a saved solution.
 * Every navigation goes through the same check, which pushes a page only if the page on top of the
 * stack is not already of that type. Opening a solution depends on login state. A logged-in user
 * gets the project manager. A user who was logged in before, or who has no local files, must log
 * in. Anyone else may log in or work offline. A finished login re-runs the same open-solution
 * handler.
 */
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using TorroVik.IAM;
using TorroVik.Projektmanager;
using TorroVik.Projektmanager.Helper;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Firebase;
using TorroVik.Utils.Resources;
using TorroVik.WigWizard.OpenSolution;
using TorroVik.WigWizard.ViewModel;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.WigWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WigSqSelectPage : ContentPage
    {
        public WigSqSelectPage()
        {
            InitializeComponent();

            FirebaseAnalytics.LogStartWIGwizard();
            // Each button passes its own label. The unknown button passes localized resource text,
            // so that value depends on the current language.
            MW190.Clicked += (d, e) => OnButtonClicked("MW 190");
            MW230i.Clicked += (d, e) => OnButtonClicked("MW 230i");
            TT230i.Clicked += (d, e) => OnButtonClicked("TT 230i");
            B_Unbekannt.Clicked += (d, e) => OnButtonClicked(AppResources.Unbekannt);

            // All three info pages share one title, and the model label is used only as the
            // analytics parameter.
            tapMW190_info.Tapped += (d, e) => OpenHtmlPage(AppResources.TPS_html_title, AppResources.MW190_html, "MW 190");
            tapMW230i_info.Tapped += (d, e) => OpenHtmlPage(AppResources.TPS_html_title, AppResources.MW230_html, "MW 230i");
            tapTT230i_info.Tapped += (d, e) => OpenHtmlPage(AppResources.TPS_html_title, AppResources.TT230_html, "TT 230i");
        }


        private void OnButtonClicked(string sq)
        {
            // The check skips the push when a WigWizardPage is already on top, so a repeated tap
            // does not stack a second wizard. The analytics event is logged only when a push
            // happens.
            if (this.Navigation.NavigationStack.Count() == 0 ||
                this.Navigation.NavigationStack.Last().GetType() != typeof(WigWizardPage))
            {
                FirebaseAnalytics.LogSelectedSQ(sq);
                Navigation.PushAsync(new WigWizardPage(sq), false);
            }
        }

        private void OpenHtmlPage(string html_title, string html_content, string analytics)
        {
            // This is the same check as for the wizard, applied to HTML_Page, so the info event is
            // logged only for pages that are actually opened.
            if (this.Navigation.NavigationStack.Count() == 0 ||
                this.Navigation.NavigationStack.Last().GetType() != typeof(HTML_Page))
            {
                FirebaseAnalytics.LogShowInformation(analytics);
                Navigation.PushAsync(new HTML_Page(html_title, html_content), false);
            }
        }

        /// <summary>
        /// Loads WigWizard saved offline or allows user to open an online solution to work on.
        /// </summary>
        private async void OpenSolution_Activated(object sender, EventArgs e)
        {
            if (TorvavelIAM.IsUserLoggedIn)
            {
                ProjektmanagerPage projekt = new ProjektmanagerPage(AppResources.ProjektverwaltungÖffnen, Enum_DataType.WigSolution,
                    AppResources.InfoFileverwaltungÖffnen_WigWizard, true, false, false, false);
            
                projekt.openFile += openAppAsync;
                pushNewPage(typeof(ProjektmanagerPage), projekt);
            }
            else if (Application.Current.Properties["wasLoggedIn"].ToString().ToLower() == "true")
                await UserHasToLoginAgainAsync();
            else
            {
                // OpenIfExists creates "WigFolder" on first use and otherwise reuses it. The
                // offline choice is offered only when it already holds at least one file.
                if ((await (await PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync("WigFolder",
                    PCLStorage.CreationCollisionOption.OpenIfExists)).GetFilesAsync()).Count > 0) // check if WigWizard contains local files
                    await UserCanLoginOrWorkOffline();
                else
                    await UserHasToLoginAgainAsync();
            }
        }

        private async System.Threading.Tasks.Task UserCanLoginOrWorkOffline()
        {
            // Choosing yes starts the login and waits for the authenticator to complete. Choosing
            // no opens the offline solution list instead.
            if (await PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(AppResources.Login,
                AppResources.StandardLoginInfo + "<br><br>" + AppResources.AskAccount
                + "<br>" + AppResources.RegistrationLinkWithAltText + "<br>",
                AppResources.Login, AppResources.WorkOffline, AppResources.RegistrationLink))
            {
                TorvavelIAM.Login();
                // LoginFinished removes this subscription when it runs.
                AuthenticationState.Authenticator.Completed += LoginFinished;
            }
            else
                pushNewPage(typeof(OpenSolutionPage), new OpenSolutionPage());
        }

        private async System.Threading.Tasks.Task UserHasToLoginAgainAsync()
        {
            // This is the same dialog with a cancel choice, so declining only closes it.
            if (await PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(AppResources.Login,
                AppResources.StandardLoginInfo + "<br><br>" + AppResources.AskAccount
                + "<br>" + AppResources.RegistrationLinkWithAltText + "<br>",
                AppResources.Login, AppResources.Cancel, AppResources.RegistrationLink))
            {
                TorvavelIAM.Login();
                AuthenticationState.Authenticator.Completed += LoginFinished;
            }
        }

        private void openAppAsync(object sender, OpenFileEventArgs e)
        {
            // Only WigSolution files are handled. Their JSON content is deserialized into a
            // WigModel, and the push runs on the UI thread whichever thread raised the event.
            if (e != null && e.File.Type == Enum_DataType.WigSolution)
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.Navigation.PushAsync(new WigWizardPage(JsonConvert.DeserializeObject<WigModel>(e.File.Content)), false);
                });
        }

        private void LoginFinished(object sender, AuthenticatorCompletedEventArgs e)
        {
            // Unsubscribing first means each login call triggers this handler once, and handlers
            // do not pile up across repeated logins.
            AuthenticationState.Authenticator.Completed -= LoginFinished;

            // After a successful login the handler re-enters OpenSolution_Activated, which now
            // takes the logged-in branch. A cancelled or failed login does nothing.
            if (e.IsAuthenticated && TorvavelIAM.IsUserLoggedIn)
            {
                OpenSolution_Activated(sender, e);
            }
        }

        private void pushNewPage(Type type, ContentPage page)
        {
            // The same duplicate check as above, made general: a page is pushed only when the
            // stack is empty or its top page differs from the given type.
            if (this.Navigation.NavigationStack.Count() == 0 ||
                                this.Navigation.NavigationStack.Last().GetType() != type)
            {
                Navigation.PushAsync(page, false);
            }
        }
    }
}
