/*
 * Code-behind of the wizard page: it holds the MigMagModel that is bound as BindingContext, tracks
 * the current step, and wires the tab titles, save, mail and send-to-machine buttons. Saving and
 * opening use the same login decision. A logged-in user goes to the project manager. A user who
 * was logged in before must log in again. Anyone else gets an offline choice only if the local
 * "MigMagFolder" already holds files. After a login completes, the handler unsubscribes itself and
 * replays the original action. Loading a solution replaces the model, rebinds it and jumps to step
 * 7.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroVik.IAM;
using TorroVik.MigMagWizard.Helper;
using TorroVik.MigMagWizard.Model;
using TorroVik.MigMagWizard.Model.Mail;
using TorroVik.MigMagWizard.ViewModel.SubViewModels;
using TorroVik.Projektmanager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using TorroVik.MigMagWizard.OpenSolution;
using Xamarin.Auth;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.JobUpload.Model;
using TorroVik.Utils.JobUpload;
using TorroVik.Utils;
using TorroVik.Utils.Resources;
using TorroVik.MigMagWizard.Steps;

namespace TorroVik.MigMagWizard
{
    /// <summary>
    /// Klasse der Hauptseite des Wizard.
    /// </summary>
    public partial class WizardPage : ContentPage
    {
        /// <summary>
        /// Das Model, in dem alle Eingaben gespeichert werden sollen
        /// </summary>
        public MigMagModel model;

        /// <summary>
        /// Die Synergic Lines der Datenbank, geladen nach Wahl der SQ.
        /// </summary>
        public Utils.SynergicLineHelper synergicLines { get; set; }

        /// <summary>
        /// Aktueller Step im Wizard
        /// </summary>
        private int currentStep = 1;
        /// <summary>
        /// Variable, die aussagt, ob der Nutzer die Seite verlassen hat oder noch auf der Seite ist
        /// </summary>
        public bool isClickable = true;

        /// <summary>
        /// Konstruktor, wenn das Programm mit einer ausgewaehlten SQ startet.
        /// </summary>
        /// <param name="sq">Die ausgewaehlte SQ</param>
        public WizardPage(string sq)

        {
            // The model is created before InitializeComponent, and the SQ name is set before
            // setupPage makes the model the BindingContext.
            model = new MigMagModel();
            model.QrMaterial = new QrMaterial();
            InitializeComponent();
            model.SqName = sq;
            // setupPage needs the named XAML elements from InitializeComponent, and it creates
            // synergicLines, so the load below must come after it.
            setupPage();
            SwitchSteps(currentStep);
            // The synergic files are read on a background task that is not awaited, so the
            // constructor returns and step 1 is shown before loading ends.
            Task.Run(async () => { await synergicLines.ReadOptimizedLocalSynergicFilesAsync(); });
        }

        /// <summary>
        /// Konstruktor, wenn der Nutzer eine Solution geoeffnet hat.
        /// </summary>
        /// <param name="businessObject">Das Model, mit dem das Programm arbeiten soll</param>
        public WizardPage(MigMagModel businessObject)
        {
            // Unlike the SQ constructor, this one waits for the synergic files on the main thread
            // before focusing SV and showing step 7.
            InitializeComponent();
            model = businessObject;
            currentStep = 7;
            setupPage();
            Device.BeginInvokeOnMainThread(async () => { await synergicLines.ReadOptimizedLocalSynergicFilesAsync(); SV.Focus(); SwitchSteps(currentStep);});
        }

        /// <summary>
        /// Setup der gesamten Seite/Wizard.
        /// </summary>
        private void setupPage()
        {
            // Only this assignment binds the model; code that replaces the model later must set
            // BindingContext again, as the open handlers do.
            BindingContext = model;
            synergicLines = new SynergicLineHelper();

            addTabEvents();
            Save.Tapped += TapSave;
            // SendMailAsync runs synchronously, so the guard is only closed while the mail call
            // itself runs.
            SendMail.Tapped += (a, b) => { if (isClickable){ isClickable = false; SendMailAsync(); isClickable = true; } };
            // The guard stays closed until the upload has been awaited and the analytics event
            // logged, which blocks other taps and tab switches meanwhile.
            Send2machine.Tapped += async (a, b) => { if (isClickable) { isClickable = false; await SendJob2machineAsync(); Utils.Firebase.FirebaseAnalytics.LogConnected2SQ(); isClickable = true; } };
        }

        /// <summary>
        /// Handles the save tap, and LoginFinishedSave calls it again after a successful login so
        /// that the logged-in branch then runs.
        /// </summary>
        private async void TapSave(object sender, EventArgs e)
        {
            if (isClickable)
            {
                isClickable = false;

                if (TorvavelIAM.IsUserLoggedIn)
                {

                    // The whole model is serialized to JSON and handed to the project manager
                    // page, which stores it as MigMag data.
                    await Navigation.PushAsync(new ProjektmanagerPage(Projektmanager.Helper.Enum_DataType.MigMag, JsonConvert.SerializeObject(model)), false);
                    Utils.Firebase.FirebaseAnalytics.LogStoreSolution();

                }

                else if (Application.Current.Properties["wasLoggedIn"].ToString().ToLower() == "true")
                {
                    // A user who was logged in before is only offered login or cancel, never
                    // offline saving.
                    await UserHasToLoginAgainForSaveAsync();
                }
                else
                {

                    // OpenIfExists creates the folder when it is missing, so the file count is
                    // zero on first use. Existing local files allow offline work, and none force a
                    // login.
                    IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("MigMagFolder", CreationCollisionOption.OpenIfExists);
                    var files = await folder.GetFilesAsync();
                    if (files.Count > 0)
                    {
                        await UserCanLoginOrWorkOfflineForSaveAsync();
                    }
                    else
                    {
                        await UserHasToLoginAgainForSaveAsync();
                    }
                }
                // The guard reopens when the dialog or navigation has finished; a later login
                // callback therefore finds it open when it replays TapSave.
                isClickable = true;
            }
        }

        /// <summary>
        /// Offers login or offline saving. The dialog returns true for the login button and false
        /// for the work-offline button.
        /// </summary>
        private async Task UserCanLoginOrWorkOfflineForSaveAsync()
        {
            var task = PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(
                            AppResources.Login,
                            $"{AppResources.StandardLoginInfo}" +
                            $"<br>" +
                            $"<br>" +

                            $"{AppResources.AskAccount}" +
                            $"<br>" +

                            $"{AppResources.RegistrationLinkWithAltText}" +
                            $"<br>",
                                          AppResources.Login,
                                          AppResources.WorkOffline,
                                          AppResources.RegistrationLink);

            if (await task)
            {
                //Login
                TorvavelIAM.Login();
                // The handler is attached after login starts and detaches itself when login
                // completes, so each prompt adds one subscription.
                AuthenticationState.Authenticator.Completed += LoginFinishedSave;
            }
            else
            {
                // Offline saving writes the model through StoreSolution and logs the same
                // analytics event as the online path.
                await StoreSolution.SaveSolutionAsync(model, "");
                Utils.Firebase.FirebaseAnalytics.LogStoreSolution();
            }
        }

        /// <summary>
        /// Same dialog text as the offline variant, but the second button cancels, so declining
        /// does nothing.
        /// </summary>
        private async Task UserHasToLoginAgainForSaveAsync()
        {
            var task = PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(
                            AppResources.Login,
                             $"{AppResources.StandardLoginInfo}" +
                             $"<br>" +
                             $"<br>" +

                             $"{AppResources.AskAccount}" +
                             $"<br>" +

                             $"{AppResources.RegistrationLinkWithAltText}" +
                             $"<br>",
                                          AppResources.Login,
                                          AppResources.Cancel,
                                          AppResources.RegistrationLink);

            if (await task)
            {
                //Login
                TorvavelIAM.Login();
                AuthenticationState.Authenticator.Completed += LoginFinishedSave;
            }


        }

        /// <summary>
        /// Unsubscribes first, so a later unrelated login cannot trigger another save. It retries
        /// only when both the authenticator and TorvavelIAM report success.
        /// </summary>
        private void LoginFinishedSave(object sender, AuthenticatorCompletedEventArgs e)
        {
            AuthenticationState.Authenticator.Completed -= LoginFinishedSave;
            if(e.IsAuthenticated && TorvavelIAM.IsUserLoggedIn)
                TapSave(sender, e);
        }


        /// <summary>
        /// Builds two parallel lists, one entry per bead in model order. Two beads give two speeds
        /// and two cross sections at matching indexes, and no beads give two empty lists.
        /// </summary>
        private async Task SendJob2machineAsync()
        {
            var wireSpeed = new List<double>();

            var crossSection = new List<int>();

            foreach (BeadModel bead in model.Beads)
            {
                wireSpeed.Add(bead.wireFeedSpeed);
                crossSection.Add(bead.beadCrossSection);
            }

            // The process is converted to a welding mode and sent with the synergic ID and storage
            // name; the page itself is passed to the upload.
            await JobUpload.Upload(new MigWizardUploadModel(model.SynergicID, Helper.ProcessNamen.Process2Weldingmode(model.Process), model.StorageName, wireSpeed, crossSection), this);

        }

        /// <summary>
        /// Fuer das MailHelper-Modul die Mail zum Partner versenden.
        /// </summary>
        private void SendMailAsync()
        {
            // The mail model is derived from the current model and embedded as JSON in the text
            // built from the process and SQ name.
            MailModel mail = new MailModel(model);

            string mailtext = MailText.getMailText(model.Process, model.SqName, JsonConvert.SerializeObject(mail));

            // The same text is passed as both the second and the third argument of the platform
            // mail service.
            DependencyService.Get<Utils.DependecyServices.IMail>().Mail("TorroVik", mailtext, mailtext);
        }

        /// <summary>
        /// Die Aktion des OpenSolution buttons.
        /// </summary>
        private async void OpenSolution_Activated(object sender, EventArgs e)
        {
            // Same login decision as TapSave, but with no isClickable guard. When logged in, the
            // project manager opens in file-open mode and reports the chosen file through
            // openAppAsync.
            if (TorvavelIAM.IsUserLoggedIn)
            {
                ProjektmanagerPage projektmanager = new ProjektmanagerPage(AppResources.ProjektverwaltungÖffnen, Projektmanager.Helper.Enum_DataType.MigMag, AppResources.InfoFileverwaltungÖffnen_MigMagWizard, true);
                projektmanager.openFile += (openAppAsync);

                await Navigation.PushAsync(projektmanager, false);
            }
            else if (Application.Current.Properties["wasLoggedIn"].ToString().ToLower() == "true")
            {
                await UserHasToLoginAgainForOpenAsync();
            }
            else
            {

                // Local files decide whether offline opening is offered, exactly as when saving.
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("MigMagFolder", CreationCollisionOption.OpenIfExists);
                var files = await folder.GetFilesAsync();
                if (files.Count > 0)
                {
                    await UserCanLoginOrWorkOfflineForOpenAsync();
                }
                else
                {
                    await UserHasToLoginAgainForOpenAsync();
                }
            }
        }

        /// <summary>
        /// Offers login or offline opening; declining opens the local solution list instead of the
        /// project manager.
        /// </summary>
        private async Task UserCanLoginOrWorkOfflineForOpenAsync()
        {
            var task = PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(
                            AppResources.Login,
                            $"{AppResources.StandardLoginInfo}" +
                            $"<br>" +
                            $"<br>" +

                            $"{AppResources.AskAccount}" +
                            $"<br>" +

                            $"{AppResources.RegistrationLinkWithAltText}" +
                            $"<br>",
                                          AppResources.Login,
                                          AppResources.WorkOffline,
                                          AppResources.RegistrationLink);

            if (await task)
            {
                //Login
                TorvavelIAM.Login();
                AuthenticationState.Authenticator.Completed += LoginFinishedOpen;
            }
            else
            {
                OpenSolutionPage();
            }
        }

        /// <summary>
        /// Declining here cancels, so nothing is opened.
        /// </summary>
        private async Task UserHasToLoginAgainForOpenAsync()
        {
            var task = PopupHelper.OpenAskYesOrNoAlertDialogWithHtmlLabels(
                            AppResources.Login,
                             $"{AppResources.StandardLoginInfo}" +
                             $"<br>" +
                             $"<br>" +

                             $"{AppResources.AskAccount}" +
                             $"<br>" +

                             $"{AppResources.RegistrationLinkWithAltText}" +
                             $"<br>",
                                          AppResources.Login,
                                          AppResources.Cancel,
                                          AppResources.RegistrationLink);

            if (await task)
            {
                //Login
                TorvavelIAM.Login();
                AuthenticationState.Authenticator.Completed += LoginFinishedOpen;
            }
        }

        /// <summary>
        /// Runs synchronously despite its name. Only MigMag files are accepted; others are ignored
        /// and the current model stays.
        /// </summary>
        private void openAppAsync(object sender, Projektmanager.Helper.OpenFileEventArgs e)
        {
            if (e != null && e.File.Type == Projektmanager.Helper.Enum_DataType.MigMag)
            {
                // The stored JSON becomes a new model instance, which must be bound again for the
                // view to show it.
                model = (MigMagModel)JsonConvert.DeserializeObject<MigMagModel>(e.File.Content);
                BindingContext = model;
                currentStep = 7;
                SwitchSteps(7);

            }
        }

        /// <summary>
        /// Unsubscribes before replaying, so OpenSolution_Activated runs at most once for each
        /// login.
        /// </summary>
        private void LoginFinishedOpen(object sender, AuthenticatorCompletedEventArgs e)
        {
            AuthenticationState.Authenticator.Completed -= LoginFinishedOpen;
            if (e.IsAuthenticated && TorvavelIAM.IsUserLoggedIn)
                OpenSolution_Activated(sender, e);
        }

        /// <summary>
        /// Returns the number of files in the local MigMag folder, creating the folder first if
        /// needed, with the same check the save and open handlers do inline.
        /// </summary>
        private async Task<int> getFileCountAsync()
        {

            IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("MigMagFolder", CreationCollisionOption.OpenIfExists);
            var files = await folder.GetFilesAsync();
            return files.Count;

        }

        private void OpenSolutionPage()
        {
            var openSolutionPage = new OpenSolutionPage();
            // The handler is attached before navigation, so a selection on the pushed page reaches
            // this page.
            openSolutionPage.openSolution += HandleOpenSolution;
            Navigation.PushAsync(openSolutionPage, false);
        }

        /// <summary>
        /// Replaces the model with the chosen business object, rebinds it, shows step 7 and then
        /// leaves the selection page.
        /// </summary>
        private void HandleOpenSolution(object sender, OpenSolution.OpenSolutionEventArgs e)
        {
            model = e.BusinessObject;
            BindingContext = model;
            currentStep = 7;
            SwitchSteps(7);
            Navigation.PopAsync();
        } 


        /// <summary>
        /// Buttons in der Tabbar programmieren
        /// </summary>
        private void addTabEvents()
        {
            // Each tab title is bound to the step of the same number, from 1 to 7.
            AllTitle1.Tapped += async (s, e) => await ClickSwitchStepsAsync(1);
            AllTitle2.Tapped += async (s, e) => await ClickSwitchStepsAsync(2);
            AllTitle3.Tapped += async (s, e) => await ClickSwitchStepsAsync(3);
            AllTitle4.Tapped += async (s, e) => await ClickSwitchStepsAsync(4);
            AllTitle5.Tapped += async (s, e) => await ClickSwitchStepsAsync(5);
            AllTitle6.Tapped += async (s, e) => await ClickSwitchStepsAsync(6);
            AllTitle7.Tapped += async (s, e) => await ClickSwitchStepsAsync(7);
        }

        /// <summary>
        /// Guarded tab navigation. A target more than one step back needs confirmation, and a
        /// target ahead is refused with a message naming the current step. The current or previous
        /// step switches at once. With current step 5, tab 3 asks (4 &lt; 5), tab 4 switches
        /// directly, and tab 6 shows the Schweißprozess message.
        /// </summary>
        private async Task ClickSwitchStepsAsync(int i)
        {
            if (isClickable)
            {
                isClickable = false;
                // Only the last decimal digit of currentStep is compared, which for steps 1 to 7
                // is the step itself.
                if (i + 1 < currentStep % 10)
                {
                    if (await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.Information, AppResources.Info_JumpStepBack, AppResources.Yes, AppResources.No))
                        SwitchSteps(i);
                }
                else if (i > currentStep % 10)
                {
                    // The message names the step that must be finished first, chosen by the
                    // current step, not the tapped one.
                    switch (currentStep % 10)
                    {
                        case 1:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, $"\"{AppResources.Grundmaterial}\""), AppResources.Ok);
                            break;
                        case 2:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, $"\"{AppResources.Nahtform}\""), AppResources.Ok);
                            break;
                        case 3:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, $"\"{AppResources.Zusatzwerkstoff}\""), AppResources.Ok);
                            break;
                        case 4:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, $"\"{AppResources.Schutzgas}\""), AppResources.Ok);
                            break;
                        case 5:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, $"\"{AppResources.Schweißprozess}\""), AppResources.Ok);
                            break;
                        case 6:
                            await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, string.Format(AppResources.Info_NextStepNotPossible, $"\"{AppResources.PositionUndNahtaufbau}\""), AppResources.Ok);
                            break;
                        // Step 7 is last, so no tab can lie ahead of it and no message is needed.
                        default:
                            break;
                    }
                }
                else
                {
                    SwitchSteps(i);
                }

                // The guard reopens after the dialog or the switch, so rapid taps during a dialog
                // are ignored.
                isClickable = true;

            }
        }

    }
}
