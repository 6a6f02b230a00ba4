/*
 * Lets the user choose a storage position and a name for each job of an upload model, then sends
 * all of them as one XML document to a machine. The constructor builds one grid row per job, with
 * a switch, a name entry and a position button, and proposes consecutive free positions. While the
 * jobs stay linked, choosing the first position moves all the others into a block behind it.
 * UpdateView recomputes the row states and whether the send button is shown after every change.
 * The prefix and name entries are trimmed after each edit so that prefix plus name fit the
 * machine's limit. SendButtonPressed uploads the jobs, and detaching the page from its parent
 * cancels an upload that is still running.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using MobileDeviceCertificate = Torvavel.MCUConnect.SpeedNetSupport.MobileDeviceCertificate;
using Torvavel.MCUConnect.UI;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.JobUpload.Model;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.JobUpload
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobUploadPage : ContentPage, IEntertainerPage
    {
        /// <summary>
        /// Upper limit for the full job name (prefix plus entry text) on the connected machine; the
        /// prefix entry and every name entry share it.
        /// </summary>
        private readonly int maxJobNameLength;

        private readonly JobUploadModel uploadModel;
        private readonly JobStorageModel jobStorageModel;
        private MachineConnection machineConnection;
        private readonly MachineJobtypes.MachineFamily machineFamily;

        private JobStorageModel.ConnectionPar connectionPar;
        /// <summary>
        /// Chosen storage position per job, index-aligned with the three control arrays; null means
        /// no position yet, which keeps the send button hidden.
        /// </summary>
        private readonly int?[] beadPos;
        private readonly Entry[] jobNameEntrys;
        private readonly Switch[] uploadJobSwitches;
        private readonly Button[] selectJobNumerButtons;

        private bool _connectJobNumbers;
        /// <summary>
        /// One-way flag: while true, the first row's position also fixes all the others as a
        /// consecutive block. The setter ignores true and acts only on a change from true to false,
        /// replacing the highlighted first button (grid column 2, row 1) with a plain one, so the
        /// constructor must set the backing field directly.
        /// </summary>
        private bool connectJobNumbers
        {
            get => _connectJobNumbers;
            set
            {
                if (_connectJobNumbers)
                {
                    if (!value)
                    {
                        _connectJobNumbers = value;
                        BeadLines.Children.Remove(selectJobNumerButtons[0]);
                        selectJobNumerButtons[0] = NewSelectJobNumberButton(0);
                        BeadLines.Children.Add(selectJobNumerButtons[0], 2, 1);
                        UpdateView();
                    }
                }
            }
        }

        /// <summary>
        /// Delegate-Event, wich Indicates, that the Task is finished. So you can release this Page
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// JobUploadPage
        /// </summary>
        /// <param name="uploadModel">Job(s) the User wants to sen</param>
        /// <param name="jobStorageModel">Stored Job Data</param>
        /// <param name="machineFamily">Machine Familiy of Soucemachine and therefore current destination machine</param>
        /// <param name="machineConnection">Machine, wich is under connection configuration. Jobs will be uploaded to this.</param>
        public JobUploadPage(JobUploadModel uploadModel, JobStorageModel jobStorageModel, MachineJobtypes.MachineFamily machineFamily, 
            MachineConnection machineConnection, bool isJobManagerView = false) 
            : this(uploadModel, jobStorageModel, machineFamily, machineConnection, JobStorageModel.ConnectionPar.Empty, isJobManagerView)
        { }

        /// <summary>
        /// JobUploadPage
        /// </summary>
        /// <param name="uploadModel">Job(s) the User wants to sen</param>
        /// <param name="jobStorageModel">Stored Job Data</param>
        /// <param name="machineFamily">Machine Familiy of Soucemachine and therefore current destination machine</param>
        /// <param name="machineConnection">Machine, wich is under connection configuration. Jobs will be uploaded to this.</param>
        /// <param name="connectionPar">Connection Parameters, if the target doesn't match  @:machineConnection</param>
        public JobUploadPage(JobUploadModel uploadModel, JobStorageModel jobStorageModel, MachineJobtypes.MachineFamily machineFamily, 
            MachineConnection machineConnection, JobStorageModel.ConnectionPar connectionPar, bool isJobManagerView = false)
        {
            InitializeComponent();

            this.uploadModel = uploadModel;
            this.machineFamily = machineFamily;

            Title = string.Format(AppResources.JobUpload_Page_Title, machineConnection.Name);
            this.jobStorageModel = jobStorageModel;
            this.machineConnection = machineConnection;
            this.connectionPar = connectionPar;            

            maxJobNameLength = JobStorageModel.MaxJobNameLength(this.machineConnection);

            int count = uploadModel.GetCount();
            beadPos = new int?[count];

            // Asks for a run of count free positions; if none is found every position stays null
            // and the user has to pick them. Example: first free 12 with three jobs gives 12, 13,
            // 14.
            var firstEmptyPosition = this.jobStorageModel.FindEmptySpaceForJobs(count);
            // Linking applies only to several jobs, and it is set before the buttons are built so
            // that the first button comes out highlighted.
            _connectJobNumbers = count > 1;
            if (firstEmptyPosition != null)
            {
                for (int i = 0; i < count; i++)
                {
                    beadPos[i] = firstEmptyPosition + i;
                }
            }

            var borderlessButtonStyle = (Style)Application.Current.Resources["Button_Borderless"];
            uploadJobSwitches = new Switch[count];
            jobNameEntrys = new Entry[count];
            selectJobNumerButtons = new Button[count];

            for (int i = 0; i < count; i++)
            {
                string beadName = DefaultBeadName(i, count);
                // The switch is hidden for a single job, so that job always stays enabled.
                uploadJobSwitches[i] = new Switch
                {
                    IsToggled = true,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    IsVisible = (count > 1)
                };
                uploadJobSwitches[i].Toggled += uploadJobSwitchToggled;
                jobNameEntrys[i] = new Entry
                {
                    Text = beadName,
                    Placeholder = AppResources.JobUpload_Page_Jobname_Placeholder,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                jobNameEntrys[i].TextChanged += JobNameEntryTextChanged;
                selectJobNumerButtons[i] = NewSelectJobNumberButton(i);

                // Rows start at 1, so job i lands in row i + 1; the unlinking setter relies on
                // this when it re-adds the first button at row 1.
                BeadLines.Children.Add(uploadJobSwitches[i], 0, i + 1);
                BeadLines.Children.Add(jobNameEntrys[i], 1, i + 1);
                BeadLines.Children.Add(selectJobNumerButtons[i], 2, i + 1);
            }

            // The prefix entry is offered only for several jobs outside the job manager view;
            // otherwise the switch column is collapsed to zero width.
            if (count > 1 && !isJobManagerView)
            {
                Prefix.IsVisible = true;
                if(uploadModel.storageName?.Length > 0)
                {
                    JobPrefix.Text = uploadModel.storageName;
                }
            }
            else
            {
                BeadLines.ColumnDefinitions[0].Width = new GridLength(0);
                Prefix.IsVisible = false;
            }

            // set max Lenght, to accept no text witch is longer that will fit unter all jobnamefields
            SetMaxJobPrefixLength();
            SetMaxJobNameLength();

            // Attached only after the initial prefix text and the limits are set, so these setup
            // assignments do not run JobTextVerify for the prefix.
            JobPrefix.TextChanged += JobPrefixEntryTextChanged;    
            
            UpdateView();
        }

        /// <summary>
        /// Opens the position picker for one row and waits for Completition. A cancelled task
        /// (TaskCanceledException) keeps the old position, and the view is refreshed either way. It
        /// is async void because the button command calls it.
        /// </summary>
        private async void BeadPosAction(int index)
        {
            var selectJobPos = new SelectJobPos(jobStorageModel.CurrentJobs, beadPos[index]);
            await Navigation.PushAsync(selectJobPos);
            try
            {
                beadPos[index] = await selectJobPos.Completition.Task;
                selectJobNumerButtons[index].Text = BeadPosButtonText(index);
                await ConnectJobs(index);
            }
            catch (TaskCanceledException)
            { }
            UpdateView();
        }

        /// <summary>
        /// Keeps the linked block consistent after a pick. A pick on any row but the first ends
        /// linking. A pick on the first row moves the others behind it, after asking before jobs
        /// already stored there are overwritten. Declining the overwrite or running out of room
        /// also ends linking.
        /// </summary>
        private async Task ConnectJobs(int index)
        {
            if (connectJobNumbers)
            {
                if (index > 0)
                {
                    connectJobNumbers = false;
                }
                else if ((beadPos[0] ?? 0) + beadPos.Length - 1 > 1000) // not enough space on machine for connecting. So remove connection
                {
                    connectJobNumbers = false;
                }
                else
                {
                    // Only the positions after the first one are checked here, first + 1 up to
                    // first + n − 1.
                    var overridesOldJobs = new List<JobStorageModel.Job>();
                    for (int i = 1; i < beadPos.Length; i++)
                    {
                        var js = jobStorageModel.GetJobStore((beadPos[0] ?? 0) + i);
                        if (js is JobStorageModel.Job job)
                        {
                            overridesOldJobs.Add(job);
                        }
                    }

                    bool connectJobs = true;
                    if(overridesOldJobs.Count > 0)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine(AppResources.JobUpload_Page_OverwriteWarning);
                        foreach(var job in overridesOldJobs)
                        {
                            sb.AppendLine(string.Format(AppResources.JobUpload_Page_OverwriteWarningJob, job.Name, job.UID));
                        }
                        sb.Append(AppResources.JobUpload_Page_OverwriteWarningQuestion);

                        connectJobs = await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.JobUpload_Page_OverwriteWarningTitle, sb.ToString(),
                            AppResources.JobUpload_SelectJobPos_Override_Yes, AppResources.JobUpload_SelectJobPos_Override_No);
                    }

                    // Example: first position 40 with three jobs assigns 41 and 42 and updates
                    // their button texts.
                    if (connectJobs)
                    {
                        for (int i = 1; i < beadPos.Length; i++)
                        {
                            beadPos[i] = (beadPos[0] ?? 0) + i;
                            selectJobNumerButtons[i].Text = BeadPosButtonText(i);
                        }
                    }
                    else
                    {
                        connectJobNumbers = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the position button for a row; the command passes the row index as
        /// CommandParameter to BeadPosAction. Only the first row gets the blue style, and only
        /// while linked.
        /// </summary>
        private Button NewSelectJobNumberButton(int index)
        {
            Button button;
            if (index == 0 && connectJobNumbers)
            {
                var blueButtonStyle = (Style)Application.Current.Resources["Button_Blue"];
                button = new ButtonFlatBlue
                {
                    Style = blueButtonStyle
                };
            }
            else
            {
                var borderlessButtonStyle = (Style)Application.Current.Resources["Button_Borderless"];

                button = new Button
                {
                    Style = borderlessButtonStyle
                };
            }
            button.Text = BeadPosButtonText(index);
            button.HorizontalOptions = LayoutOptions.End;
            button.VerticalOptions = LayoutOptions.Center;
            button.CommandParameter = index;
            button.Command = new Command<int>(BeadPosAction);
            button.WidthRequest = 80;

            return button;
        }

        /// <summary>
        /// Default name from the upload model. If it is too long, the start is dropped and the last
        /// maxJobNameLength characters are kept. Example: limit 10 and a 14-character name gives
        /// Substring(4, 10).
        /// </summary>
        private string DefaultBeadName(int index, int count)
        {
            string retVal = uploadModel.GetRetVal(index, count);
            if (retVal.Length > maxJobNameLength)
            {
                retVal = retVal.Substring(retVal.Length - maxJobNameLength, maxJobNameLength);
            }
            return retVal;
        }

        /// <summary>
        /// Zero-padded to four digits, e.g. 7 gives "0007". The linked first row adds " ff." to
        /// show that the following jobs come after it.
        /// </summary>
        private string BeadPosButtonText(int index)
        {
            var position = beadPos[index];
            if (!position.HasValue)
            {
                return AppResources.None;
            }
            else
            {
                if(index == 0 && connectJobNumbers)
                {
                    return string.Format("{0:0000} ff.", position);
                }
                return string.Format("{0:0000}", position);
            }
        }

        /// <summary>
        /// Full stored name, prefix followed by the row text; here it is used only for the
        /// emptiness check in UpdateView.
        /// </summary>
        private string BeadName(int index)
        {
            return JobPrefix.Text + jobNameEntrys[index].Text;
        }

        /// <summary>
        /// Upload is allowed only if the page is not busy and at least one row is enabled. Each
        /// enabled row also needs a position, a non-empty prefix plus name, and a position that no
        /// other enabled row uses.
        /// </summary>
        private void UpdateView()
        {
            int count = uploadModel.GetCount();
            bool isUploadable = true;
            bool allJobsDisabled = true;
            string maxJobName = "";

            isUploadable &= !ShowActivityIndicator;

            for (int i = 0; i < uploadJobSwitches.Length; i++)
            {
                // Disabled rows show no position and are skipped in the uniqueness check of the
                // other rows.
                if (!uploadJobSwitches[i].IsToggled)
                {
                    selectJobNumerButtons[i].Text = "";
                    selectJobNumerButtons[i].IsEnabled = false;
                    jobNameEntrys[i].IsEnabled = false;
                }
                else
                {
                    allJobsDisabled = false;
                    selectJobNumerButtons[i].Text = BeadPosButtonText(i);
                    selectJobNumerButtons[i].IsEnabled = true;
                    // A row that was disabled with an empty name gets its default name back when
                    // it is switched on again.
                    if (!jobNameEntrys[i].IsEnabled && jobNameEntrys[i].Text.Length == 0)
                    {
                        jobNameEntrys[i].Text = DefaultBeadName(i, count);
                    } 
                    jobNameEntrys[i].IsEnabled = true;

                    // Longest enabled name, used for the example hint below.
                    if (maxJobName.Length < jobNameEntrys[i].Text.Length)
                    {
                        maxJobName = jobNameEntrys[i].Text;
                    }

                    if (!beadPos[i].HasValue || BeadName(i).Length == 0)
                    {
                        isUploadable = false;
                    }
                    else
                    {
                        // check if this potion is unique
                        for (int j = 0; j < uploadJobSwitches.Length; j++)
                        {
                            // Example: two enabled rows both at 0005 block the upload; a disabled
                            // row at the same position does not.
                            if(j != i && uploadJobSwitches[j].IsToggled && beadPos[j] == beadPos[i])
                            {
                                isUploadable = false;
                                break;
                            }
                        }                        
                    }                        
                }
            }

            if (allJobsDisabled)
            {
                isUploadable = false;
            }

            SendButton.IsVisible = isUploadable;

            // set Hint for unknown longest jobname
            if (maxJobName.Length > 0 && JobPrefix.Text?.Length > 0)
            {
                JobNameHelp.Text = $"* {string.Format(AppResources.JobUpload_Page_JobNameExample, JobPrefix.Text + maxJobName)}";
                JobNameHelp.IsVisible = !ShowActivityIndicator;
                JobNameHelpMarker.IsVisible = !ShowActivityIndicator;
            }
            else
            {
                JobNameHelp.IsVisible = false;
                JobNameHelpMarker.IsVisible = false;
            }
        }

        private void uploadJobSwitchToggled(object sender, ToggledEventArgs e)
        {
            // Any toggle ends linking for good, through the one-way setter.
            connectJobNumbers = false;

            UpdateView();
        }


        private async void SendButtonPressed(object sender, EventArgs e)
        {
            // Set first: the setter refreshes the view, and UpdateView hides the send button while
            // busy, so it cannot be pressed again during the upload.
            ShowActivityIndicator = true;

            #region uploadData
            // The XML is built from the current controls before anything is awaited.
            string jobXml = uploadModel.GetJobXml(machineFamily, jobNameEntrys, JobPrefix.Text,
                beadPos, uploadJobSwitches);
            #endregion

            using(var myJobUploadCTS = new CancellationTokenSource())
            {
                // Published so that OnParentSet can cancel this upload if the page is removed
                // meanwhile; it is cleared again before the using block disposes the source.
                jobUploadCTS = myJobUploadCTS;

                // Start Upload                
                int error = 0;
                try
                {
                    // An empty connectionPar means the target is machineConnection itself, reached
                    // through a SpeedNet command with the device certificate; otherwise
                    // connectionPar selects the target.
                    if (connectionPar.IsEmpty)
                    {
                        await SpeedNetBasedModel.ProzessSpeednetCommand(
                            machineConnection, MobileDeviceCertificate.Certificate.CertificateString,
                            myJobUploadCTS.Token, async mcu =>
                            {
                                await JobStorageModel.StoreJobsAsync(mcu, jobXml, myJobUploadCTS.Token);
                            }
                        );
                    }
                    else
                    {
                        await JobStorageModel.StoreJobsAsync(machineConnection, connectionPar, jobXml, myJobUploadCTS.Token);
                    }
                }
                catch (Exception)
                {
                    error = 1;
                }
                
                // Every exception becomes an error, but the dialog is skipped when cancellation
                // was requested, that is, when the page was detached.
                if(error == 1 && !myJobUploadCTS.IsCancellationRequested)
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(machineConnection.Name,
                        AppResources.JobUpload_ConnectionError, AppResources.JobUpload_AlertDisplayButton);
                }
                jobUploadCTS = null;
            }

            // Raised after success, failure and cancellation alike.
            Finished?.Invoke(this, EventArgs.Empty);
            ShowActivityIndicator = false;
        }

        #region IEntertainerPage
        /// <summary>
        /// Current ActivityIndicator state
        /// </summary>
        public bool ShowActivityIndicator
        {
            get => Indicator.IsRunning;
            // Setting it also refreshes the view, because the send button and the hint depend on
            // the busy state.
            set
            {
                Entertainer.ShowActivityIndicator(this, value);
                UpdateView();
            }
        }
        ActivityIndicator IEntertainerPage.Indicator => Indicator;
        StackLayout IEntertainerPage.IndicatorLayout => IndicatorLayout;
        AbsoluteLayout IEntertainerPage.BaseLayout => BaseLayout;
        Label IEntertainerPage.SmartAlek => SmartAlek;
        #endregion

        #region Task Cancelation
        private CancellationTokenSource jobUploadCTS = null;
        /// <summary>
        /// When the page is detached (Parent becomes null) during an upload, its token is
        /// cancelled. The field is read once into a local because SendButtonPressed clears it.
        /// ObjectDisposedException is ignored because the using block may already have disposed the
        /// source.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            var tmpCTS = jobUploadCTS;
            if(Parent == null && tmpCTS != null)
            {
                try
                {
                    tmpCTS.Cancel();
                }
                catch(ObjectDisposedException)
                { }
            }
        }
        #endregion

        private void JobTextCompleted(object sender, EventArgs e)
        {

        }

        private void JobNameEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            JobTextVerify(sender as Entry);
        }

        private void JobPrefixEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            JobTextVerify(sender as Entry);
        }

        /// <summary>
        /// Replaces &lt;, &gt; and &amp; with * in the edited entry, then re-applies both length
        /// limits and refreshes the view. Writing Text back raises TextChanged again, but that pass
        /// finds nothing left to replace.
        /// </summary>
        private void JobTextVerify(Entry entry)
        {
            if(entry != null)
            {
                string newTxt = entry.Text;
                newTxt = newTxt.Replace('<', '*').Replace('>', '*').Replace('&', '*');
                entry.Text = newTxt;
            }

            SetMaxJobPrefixLength();
            SetMaxJobNameLength();
            UpdateView();
        }

        /// <summary>
        /// The prefix may use whatever the longest name leaves of the limit, floored at 0. Example:
        /// limit 20 and longest name 12 gives MaxLength 8, and a 10-character prefix is cut to its
        /// first 8.
        /// </summary>
        private void SetMaxJobPrefixLength()
        {
            int maxLenghtOfJobNames = 0;
            foreach (var entry in jobNameEntrys)
            {
                var len = entry.Text != null ? entry.Text.Length : 0;
                maxLenghtOfJobNames = Math.Max(maxLenghtOfJobNames, len);
            }
            int maxPrefixLenght = Math.Max(maxJobNameLength - maxLenghtOfJobNames, 0);
            JobPrefix.MaxLength = maxPrefixLenght;
            if((JobPrefix.Text?.Length ?? 0) > maxPrefixLenght)
            {
                JobPrefix.Text = maxPrefixLenght == 0 ? "" : JobPrefix.Text.Substring(0, maxPrefixLenght);
            }
        }

        /// <summary>
        /// Each name entry may use whatever the prefix leaves of the limit. It runs after
        /// SetMaxJobPrefixLength, so together the two keep prefix plus name within
        /// maxJobNameLength. The truncation keeps the start of the text, unlike DefaultBeadName.
        /// </summary>
        private void SetMaxJobNameLength()
        {
            int prefixLenght = (JobPrefix.Text?.Length ?? 0);
            int maxJobNameLenght = Math.Max(maxJobNameLength - prefixLenght, 0);
            foreach (var entry in jobNameEntrys)
            {
                entry.MaxLength = maxJobNameLenght;

                if ((entry.Text?.Length ?? 0) > maxJobNameLenght)
                {
                    entry.Text = maxJobNameLenght == 0 ? "" : entry.Text.Substring(0, maxJobNameLenght);
                }
            }
        }
    }
}
