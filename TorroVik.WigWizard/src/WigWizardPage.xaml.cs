/*
 * Runs a stepped wizard page whose only state is one WigModel. The model is bound as the page's
 * BindingContext and passed, with synergic-line data read once at setup, to step views that are
 * created on demand. SwitchSteps hides all steps, shows the requested one and records it in
 * currentStep, where 22 is a second view for step 2 that the modulo-10 checks treat as step 2. Tab
 * taps go through ClickSwitchStepsAsync, which switches directly to the current or previous step,
 * asks before longer jumps back and refuses jumps forward. Save and open both branch on login
 * state, a stored wasLoggedIn flag and whether the local WigFolder holds files, and they re-run
 * themselves once a login they started completes. The shared isClickable flag keeps taps from
 * overlapping while an awaited action runs.
 */
using System;
using System.Threading.Tasks;
using TorroVik.IAM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorroVik.Utils.SynergicLines.Wig;
using TorroVik.Utils.Resources;
using TorroVik.Utils.DependecyServices;
using TorroVik.Utils.Firebase;
using PCLStorage;
using TorroVik.WigWizard.Steps;
using TorroVik.WigWizard.ViewModel;
using TorroVik.WigWizard.Helper;
using TorroVik.WigWizard.OpenSolution;
using TorroVik.Projektmanager.Helper;
using TorroVik.Projektmanager;
using System.Linq;
using Newtonsoft.Json;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.JobUpload;
using TorroVik.Utils.JobUpload.Model;

namespace TorroVik.WigWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WigWizardPage : ContentPage
    {
        /// <summary>
        /// Working copy of all wizard input. Opening a solution replaces it together with the
        /// BindingContext, so every handler reads this field at call time.
        /// </summary>
        public WigModel model;
        /// <summary>
        /// 1 = Grundmaterialdicke
        /// 2 = Nahtform und Nahtdetails
        /// 22 = nur Nahtdetails ist angezeigt
        /// 3 = Zusatzwerkstoff
        /// 4 = Schutzgas
        /// 5 = Elektrodendurchmesser
        /// 6 = Sq Name, Power & Save
        /// </summary>
        private int currentStep = 1;

        /// <summary>
        /// SynergicLines
        /// </summary>
        public WigSynergicLineHelper synergicLines { get; set; }

        /// <summary>
        /// Shared re-entry guard for tap handlers: each handler checks it, clears it while it works
        /// and sets it back, so a second tap during an awaited dialog or upload is ignored.
        /// </summary>
        public bool isClickable = true;

        #region Event Handler Constructor

        /// <summary>
        /// Event Handler Constructor
        /// </summary>
        /// <param name="sq"></param>
        public WigWizardPage(string sq)
        {
            // The model must exist before setupPage, which binds it as BindingContext.
            model = new WigModel();
            InitializeComponent();
            model.SqName = sq;
            setupPage();
            // currentStep already holds 1 from its initializer, so tab checks are consistent even
            // before SwitchSteps finishes its awaits.
            SwitchSteps(1);
        }

        /// <summary>
        /// Set up Page, view model etc.
        /// </summary>
        private void setupPage()
        {
            this.BindingContext = model;
            addTabEvents();

            //Synergicfiles
            synergicLines = new WigSynergicLineHelper();
            // Read once per page; every step's StartView receives the synergicLines collection of
            // this one helper.
            synergicLines.ReadSynergicFiles();

            //Tap Events
            Save.Tapped += TapSave;
            // The upload is awaited before isClickable is restored, so repeated taps during the
            // upload are dropped.
            Send2machine.Tapped += async (d, e) =>
            {
                if (isClickable)
                {
                    isClickable = false;
                    await SendJob2machineAsync();
                    isClickable = true;
                }
            };
            // SendMailAsync runs synchronously, so the guard is released as soon as the mail call
            // returns.
            SendMail.Tapped += (d, e) =>
            {
                if (isClickable)
                {
                    isClickable = false;
                    SendMailAsync();
                    isClickable = true;
                }
            };
        }

        /// <summary>
        /// Save the solution to the projectmanagement or work offline
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TapSave(object sender, EventArgs e)
        {
            if (isClickable)
            {
                isClickable = false;
                // Branch order: a logged-in user goes straight to the project manager with the
                // model serialized to a JSON string; a user who was logged in before must log in
                // again; otherwise files in the local WigFolder allow offline work, and an empty
                // folder again demands a login.
                if (TorvavelIAM.IsUserLoggedIn)
                {
                    //Save solution online
                    await Navigation.PushAsync(new ProjektmanagerPage(Enum_DataType.Wig, JsonConvert.SerializeObject(model)), false);
                    FirebaseAnalytics.LogStoreSolution();                                                                   //Log FirebaseAnalytics Event
                }
                else if (Application.Current.Properties["wasLoggedIn"].ToString().ToLower() == "true")
                {
                    await UserHasToLoginAgainForSaveAsync();
                }
                else if ((await (await FileSystem.Current.LocalStorage.CreateFolderAsync("WigFolder", CreationCollisionOption.OpenIfExists)).GetFilesAsync()).Count > 0)       //if offline, but has jobs;  -> was jobs in folder 
                {
                    // CreateFolderAsync with OpenIfExists creates WigFolder on first use, so a new
                    // folder gives a file count of zero instead of an error.
                    await UserCanLoginOrWorkOfflineForSaveAsync();
                }
                else    //no job saved in the local storage - user has to login again
                {
                    await UserHasToLoginAgainForSaveAsync();
                }
                // Released only after the chosen dialog or navigation has been awaited.
                isClickable = true;
            }
        }

        /// <summary>
        /// if the user has not login yet, he can decide between offline and online
        /// </summary>
        private async Task UserCanLoginOrWorkOfflineForSaveAsync()
        {
			// Yes starts the login and subscribes LoginFinishedSave to its completion. No saves
			// the model locally through StoreSolution and logs the same analytics event as an
			// online save.
			if (await PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(AppResources.Login, AppResources.StandardLoginInfo + "<br><br>" + AppResources.AskAccount + "<br>" + AppResources.RegistrationLinkWithAltText + "<br>", AppResources.Login, AppResources.WorkOffline, AppResources.RegistrationLink))
            {
                TorvavelIAM.Login();
                AuthenticationState.Authenticator.Completed += LoginFinishedSave;
            }
            else
            {
                await StoreSolution.SaveSolutionAsync(model, "");
                FirebaseAnalytics.LogStoreSolution();
            }
        }

        /// <summary>
        /// if the user has to re-login to enter the PRojektmanagement, he becomes this information.
        /// </summary>
        /// <returns></returns>
        private async Task UserHasToLoginAgainForSaveAsync()
        {
			// Same dialog as the offline variant, but the negative answer is Cancel and does
			// nothing.
			if (await PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(AppResources.Login, AppResources.StandardLoginInfo + "<br><br>" + AppResources.AskAccount + "<br>" + AppResources.RegistrationLinkWithAltText + "<br>", AppResources.Login, AppResources.Cancel, AppResources.RegistrationLink))
            {
                TorvavelIAM.Login();
                AuthenticationState.Authenticator.Completed += LoginFinishedSave;
            }
        }

        /// <summary>
        /// eventHandler after the login-workflow has finished (Save)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginFinishedSave(object sender, Xamarin.Auth.AuthenticatorCompletedEventArgs e)
        {
            // The handler removes itself first, so each login triggers at most one retry and later
            // logins do not re-run this save.
            AuthenticationState.Authenticator.Completed -= LoginFinishedSave;          //Unsubscribe EventHandler
            if (e.IsAuthenticated && TorvavelIAM.IsUserLoggedIn)
            {
                // Re-runs the whole TapSave decision, and with IsUserLoggedIn now true it takes
                // the project manager branch.
                TapSave(sender, e);
            }
        }

        private async Task SendJob2machineAsync()
        {
            // Only these eight model values go into the upload model; other fields such as SqName
            // are not part of the machine upload.
            await JobUpload.Upload(new WigWizardUploadModel(model.Power, model.Elektrodendurchmesser, model.Process, model.StorageName, model.NegWave, model.PosWave, model.Frequence, model.Balance), this, false);
        }

        private void SendMailAsync()
        {
			// The generated text includes the serialized model JSON and is passed as both the
			// second and the third argument of Mail.
			string mailText = MailText.getMailText(model.Process, model.SqName, JsonConvert.SerializeObject(model));
			DependencyService.Get<IMail>().Mail("TorroVik", mailText, mailText);
        }

        /// <summary>
        /// Event Handler Constructor
        /// </summary>
        /// <param name="businessObject"></param>
        public WigWizardPage(WigModel businessObject)
        {
            // Here InitializeComponent runs before the model is assigned; setupPage still binds
            // the given object because it runs after both.
            InitializeComponent();
            model = businessObject;
            setupPage();
            SV.Focus();
            // Set before SwitchSteps because SwitchSteps assigns currentStep only after its
            // awaited scroll, and tab taps in the meantime must already see step 6.
            currentStep = 6;
            SwitchSteps(6);
        }

        /// <summary>
        /// Open an existing solution from the projectmanagement or the local storage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OpenSolution_Activated(object sender, EventArgs e)
        {
            // Same branch order as TapSave. The online branch pushes the project manager in open
            // mode, with its openFile event wired to openAppAsync.
            if (TorvavelIAM.IsUserLoggedIn)  //Open solution from online projectmanagement
            {
                ProjektmanagerPage projektmanagerPage = new ProjektmanagerPage(AppResources.ProjektverwaltungÖffnen, Enum_DataType.Wig, AppResources.InfoFileverwaltungÖffnen_WigWizard, true, false, false, false, "");
                projektmanagerPage.openFile += openAppAsync;
                await Navigation.PushAsync(projektmanagerPage, false);
            }
            else if (Application.Current.Properties["wasLoggedIn"].ToString().ToLower() == "true")
            {
                await UserHasToLoginAgainForOpenAsync();
            }
            else if ((await (await FileSystem.Current.LocalStorage.CreateFolderAsync("WigFolder", CreationCollisionOption.OpenIfExists)).GetFilesAsync()).Count > 0)       //if offline, but has jobs;  -> was jobs in folder 
            {
                await UserCanLoginOrWorkOfflineForOpenAsync();
            }
            else    //no job saved in the local storage - user has to login again
            {
                await UserHasToLoginAgainForOpenAsync();
            }
        }

        /// <summary>
        /// if the user can login or work offline
        /// </summary>
        /// <returns></returns>
        private async Task UserCanLoginOrWorkOfflineForOpenAsync()
        {
			// No opens the local OpenSolutionPage instead of saving.
			if (await PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(AppResources.Login, AppResources.StandardLoginInfo + "<br><br>" + AppResources.AskAccount + "<br>" + AppResources.RegistrationLinkWithAltText + "<br>", AppResources.Login, AppResources.WorkOffline, AppResources.RegistrationLink))
            {
                TorvavelIAM.Login();
                AuthenticationState.Authenticator.Completed += LoginFinishedOpen;
            }
            else
            {
                OpenSolutionPage();
            }
        }

        /// <summary>
        /// when the user has to log in aginto enter the projectmanagement
        /// </summary>
        /// <returns></returns>
        private async Task UserHasToLoginAgainForOpenAsync()
        {
			if (await PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(AppResources.Login, AppResources.StandardLoginInfo + "<br><br>" + AppResources.AskAccount + "<br>" + AppResources.RegistrationLinkWithAltText + "<br>", AppResources.Login, AppResources.Cancel, AppResources.RegistrationLink))
            {
                TorvavelIAM.Login();
                AuthenticationState.Authenticator.Completed += LoginFinishedOpen;
            }
        }

        /// <summary>
        /// select solution to open from the projectmanagement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openAppAsync(object sender, OpenFileEventArgs e)
        {
            // Null arguments and files of other data types are ignored. A Wig file's Content is
            // deserialized from JSON into a new WigModel, which replaces the old one and becomes
            // the BindingContext.
            if (e != null && e.File.Type == Enum_DataType.Wig)
            {
                model = JsonConvert.DeserializeObject<WigModel>(e.File.Content);
                this.BindingContext = model;
                // Set before SwitchSteps for the same reason as in the model constructor.
                currentStep = 6;
                SwitchSteps(6);
            }
        }

        /// <summary>
        /// event handler after login workflow has finished
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginFinishedOpen(object sender, Xamarin.Auth.AuthenticatorCompletedEventArgs e)
        {
            // Removes itself, then fully re-runs OpenSolution_Activated, which for a logged-in
            // user opens the project manager.
            AuthenticationState.Authenticator.Completed -= LoginFinishedOpen;  //Unsubscribe EventHandler
            if (e.IsAuthenticated && TorvavelIAM.IsUserLoggedIn)
            {
                OpenSolution_Activated(sender, e);
            }
        }

        private void OpenSolutionPage()
        {
            // The handler is attached before the push, so a selection on the new page reaches
            // HandleOpenSolution; the push itself is not awaited.
            OpenSolutionPage openSolutionPage = new OpenSolutionPage();
            openSolutionPage.openSolution += HandleOpenSolution;
            Navigation.PushAsync(openSolutionPage, false);
        }

        private void HandleOpenSolution(object sender, OpenSolutionEventArgs e)
        {
            // Unlike openAppAsync, the model arrives as an object rather than JSON. After
            // switching to step 6, the OpenSolutionPage is popped without awaiting.
            model = e.BusinessObject;
            BindingContext = model;
            currentStep = 6;
            SwitchSteps(6);
            Navigation.PopAsync();
        }

        #endregion

        #region Step Navigation

        /// <summary>
        /// Eventhandler for the Step Title click.
        /// </summary>
        private void addTabEvents()
        {
            // Tabs map one-to-one to steps 1 to 6; no tab leads to step 22.
            AllTitle1.Tapped += async (s, e) => await ClickSwitchStepsAsync(1);
            AllTitle2.Tapped += async (s, e) => await ClickSwitchStepsAsync(2);
            AllTitle3.Tapped += async (s, e) => await ClickSwitchStepsAsync(3);
            AllTitle4.Tapped += async (s, e) => await ClickSwitchStepsAsync(4);
            AllTitle5.Tapped += async (s, e) => await ClickSwitchStepsAsync(5);
            AllTitle6.Tapped += async (s, e) => await ClickSwitchStepsAsync(6);
        }
        
        /// <summary>
        /// Asks user if he wants to switch tabs.
        /// </summary>
        /// <param name="i">static step number</param>
        private async Task ClickSwitchStepsAsync(int i)
        {
            if (isClickable)
            {
                isClickable = false;
                // currentStep % 10 maps 22 to 2. For example, at step 5, tapping tab 3 gives 4 < 5
                // and needs confirmation. Tapping 4 gives 5 < 5 false and 4 > 5 false, so it
                // switches without asking. Tapping 6 gives 6 > 5 and shows the message naming step
                // 5.
                if (i + 1 < (currentStep % 10))
                {
                    if (await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.Information, AppResources.Info_JumpStepBack, AppResources.Yes, AppResources.No))
                    {
                        SwitchSteps(i);
                    }
                }
                else if (i > (currentStep % 10))
                {
                    // The message names the step the user is on, with its title in quotes. Here
                    // currentStep % 10 can only be 1 to 5, because i is at most 6 and must exceed
                    // it.
                    switch (currentStep % 10)
                    {
                        case 1:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, "\"" + AppResources.Grundmaterial + "\""), AppResources.Ok);
                            break;
                        case 2:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, "\"" + AppResources.Nahtform + "\""), AppResources.Ok);
                            break;
                        case 3:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, "\"" + AppResources.Zusatzwerkstoff + "\""), AppResources.Ok);
                            break;
                        case 4:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, "\"" + AppResources.Schutzgas + "\""), AppResources.Ok);
                            break;
                        case 5:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, "\"" + AppResources.Elektrodendurchmesser + "\""), AppResources.Ok);
                            break;
                    }
                }
                else
                {
                    // Covers the current step and the one directly before it. For example, from 22
                    // tapping tab 2 gives 3 < 2 false and 2 > 2 false, so it switches from the
                    // detail view to step 2.
                    SwitchSteps(i);
                }
                // SwitchSteps is async void and not awaited, so the guard can be released before
                // its scroll has finished.
                isClickable = true;
            }
        }

        /// <summary>
        /// Sets Views accordingly.
        /// </summary>
        /// <param name="i">static step number</param>
        private async void SwitchSteps(int i)
        {
            // Both calls come before any await in this method, so the old views are hidden at
            // once.
            HideAllSteps();
            setSubTitleVisibleUntil(i);
            //Set Images visible
            this.FindByName<FFImageLoading.Svg.Forms.SvgCachedImage>("ImageStack" + i % 10).Source = "resource://TorroVik.Utils.Images.edit.svg?assembly=TorroVik.Utils";
            // The edit icon was set just above on "ImageStack" + i % 10, so steps 22 and 2 mark
            // the same image.
            switch (i)
            {
                case 1:
                    //Show Grundmatreial
                    StackStep1.IsVisible = true;
                    // Step 1's view is declared directly and only restarted. The other steps are
                    // created on their first visit and then reused, with StartView called again on
                    // every visit.
                    StackStep1.StartView(synergicLines.synergicLines);
                    //Scroll to overviewstack
                    await Task.Delay(1);
                    // Each case waits a minimal delay after the visibility change and then brings
                    // the step's header image to the top without animation.
                    await SV.ScrollToAsync(ImageStack1, ScrollToPosition.Start, false);
                    break;

                case 2:
                    //Show NahtformStack
                    #region Add new Step2
                    if (StackStep2.Children.Count == 0)
                    {
                        // Created only while the stack is empty, so one Step2 instance persists
                        // across visits; ElementAt(0) expects it to be the only child.
                        StackStep2.Children.Add(new Step2());
                    }
                    #endregion
                    StackStep2.IsVisible = true;
                    (StackStep2.Children.ElementAt(0) as Step2).StartView(synergicLines.synergicLines);
                    //Scroll to overviewstack
                    await Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack2, ScrollToPosition.Start, false);
                    break;

                // Step 22 has its own stack and view but scrolls to ImageStack2, sharing the
                // header of step 2.
                case 22:
                    //Show NahtformStack
                    #region Add new Step2_Nahtdetail
                    if (StackStep22.Children.Count == 0)
                    {
                        StackStep22.Children.Add(new Step2_Nahtdetail());
                    }
                    #endregion
                    StackStep22.IsVisible = true;
                    (StackStep22.Children.ElementAt(0) as Step2_Nahtdetail).StartView(synergicLines.synergicLines);
                    //Scroll to overviewstack
                    await Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack2, ScrollToPosition.Start, false);
                    break;

                case 3:
                    //Show Zusatzwerkstoff
                    #region Add new Step3
                    if (StackStep3.Children.Count == 0)
                    {
                        StackStep3.Children.Add(new Step3());
                    }
                    #endregion
                    StackStep3.IsVisible = true;
                    (StackStep3.Children.ElementAt(0) as Step3).StartView(synergicLines.synergicLines);
                    //Scroll to overviewstack
                    await Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack3, ScrollToPosition.Start, false);
                    break;
                case 4:
                    //Show Schutzgas
                    #region Add new step4
                    if (StackStep4.Children.Count == 0)
                    {
                        StackStep4.Children.Add(new Step4());
                    }
                    #endregion
                    StackStep4.IsVisible = true;
                    (StackStep4.Children.ElementAt(0) as Step4).StartView(synergicLines.synergicLines);
                    //Scroll to overviewstack
                    await Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack4, ScrollToPosition.Start, false);
                    break;

                case 5:
                    //Show Elektrodendurchmesser
                    #region Add new Step5
                    if (StackStep5.Children.Count == 0)
                    {
                        StackStep5.Children.Add(new Step5());
                    }
                    #endregion
                    StackStep5.IsVisible = true;
                    (StackStep5.Children.ElementAt(0) as Step5).StartView(synergicLines.synergicLines);
                    //Scroll to overviewstack
                    await Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack5, ScrollToPosition.Start, false);
                    break;

                case 6:
                    //Show Sq Name, Output & Tasters
                    #region Add new Step6
                    if (StackStep6.Children.Count == 0)
                    {
                        StackStep6.Children.Add(new Step6());
                    }
                    #endregion
                    // Only step 6 turns on BottomTaskbar.
                    StackStep6.IsVisible = true;
                    (StackStep6.Children.ElementAt(0) as Step6).StartView(synergicLines.synergicLines);
                    //Show Taskbar
                    BottomTaskbar.IsVisible = true;
                    //Scroll to overviewstack
                    await Task.Delay(1);
                    await SV.ScrollToAsync(ImageStack6, ScrollToPosition.Start, false);
                    break;
            }
            // Recorded only after the awaited scroll, so until then ClickSwitchStepsAsync still
            // compares against the previous step.
            currentStep = i;
        }
        #endregion
    }
}
