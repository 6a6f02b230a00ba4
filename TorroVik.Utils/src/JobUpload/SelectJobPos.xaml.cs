/*
 * Lets the user pick a job storage position from a list of stored jobs and empty ranges, and hands
 * the chosen UID back through Completition. A caller pushes the page and awaits Completition.Task.
 * Tapping a job asks for confirmation before overwriting it, a single empty slot is taken
 * directly, and a larger empty range opens a nested SelectJobPos whose result is forwarded.
 * Leaving the page without a choice cancels the task.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.JobUpload
{
    public partial class SelectJobPos : ContentPage
    {
        /// <summary>
        /// Completes once with the chosen UID, or is cancelled when the page leaves the navigation
        /// tree.
        /// </summary>
        public readonly TaskCompletionSource<int> Completition;

        private readonly JobStorageModel.JobStore actualStore;
        private readonly int? defaultJobID;

        public ObservableCollection<JobStorageModel.JobStore> JobList { get; private set; }

        public SelectJobPos(ObservableCollection<JobStorageModel.JobStore> jobList, int? defaultJobID)
        {
            InitializeComponent();
            JobList = jobList;

            // Finds the row to scroll to: the first job whose UID equals defaultJobID, or the
            // first empty range containing it with both bounds inclusive. For example, a default
            // of 7 matches a range from 5 to 9. With no match or a null default, nothing is
            // scrolled.
            JobStorageModel.JobStore tmpActualStore = null;

            this.defaultJobID = defaultJobID;
            if (this.defaultJobID != null)
            {
                int uid = (int)defaultJobID;
                foreach (var store in jobList)
                {
                    if (store is JobStorageModel.Job)
                    {
                        var job = store as JobStorageModel.Job;
                        if (job.UID != uid)
                            continue;
                        tmpActualStore = job;
                        break;
                    }

                    if (store is JobStorageModel.EmptySpace)
                    {
                        var empty = store as JobStorageModel.EmptySpace;
                        if (empty.UID <= uid && uid <= empty.UpperUID)
                        {
                            tmpActualStore = empty;
                            break;
                        }
                    }
                }
            }
            actualStore = tmpActualStore;
            BindingContext = this;
            Completition = new TaskCompletionSource<int>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (actualStore != null)
            {
                MachinesListView.ScrollTo(actualStore, ScrollToPosition.MakeVisible, false);
                MachinesListView.SelectedItem = null;
            }
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            MachinesListView.SelectedItem = null;
            if (e.Item is JobStorageModel.Job)
            {
                var job = e.Item as JobStorageModel.Job;
                if (await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.JobUpload_SelectJobPos_Jobnumber, string.Format(AppResources.JobUpload_SelectJobPos_Override_Warning, job.Name, job.UID), AppResources.JobUpload_SelectJobPos_Override_Yes, AppResources.JobUpload_SelectJobPos_Override_No))
                {
                    // SetResult throws if the task is already completed, unlike the TrySetResult
                    // used for single empty slots.
                    Completition.SetResult(job.UID);
                    await Navigation.PopAsync();
                }
            }
            else if (e.Item is JobStorageModel.EmptySpace)
            {
                var space = e.Item as JobStorageModel.EmptySpace;
                if (space.Length == 1)
                {
                    if (Completition.TrySetResult(space.UID))
                        await Navigation.PopAsync();
                }
                else
                {
                    // The nested page lists the range's individual empty jobs with the same
                    // default. Its UID is forwarded, and this page is removed so that navigating
                    // back skips past it. If the nested page is left without a choice, its task is
                    // cancelled and this page stays open.
                    var selectEmptyJob = new SelectJobPos(space.EmptyJobsJobs, defaultJobID);
                    await Navigation.PushAsync(selectEmptyJob);
                    try
                    {
                        int uid = await selectEmptyJob.Completition.Task;
                        Completition.SetResult(uid);
                        Navigation.RemovePage(this);
                    }
                    catch (TaskCanceledException)
                    {
                        // Nothing
                    }
                }
            }
        }

        /// <summary>
        /// Parent becomes null when the page is removed. TrySetCanceled does nothing once a result
        /// is set, so a completed selection keeps its UID.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if(Parent == null)
                Completition.TrySetCanceled();
        }
    }
}
