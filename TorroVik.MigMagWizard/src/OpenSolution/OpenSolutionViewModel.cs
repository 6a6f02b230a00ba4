/*
 * Lists saved MigMagModel jobs and deletes them on request. Each job is one JSON file in the local
 * folder MigMagFolder. The constructor reads them all into Items, and TapCommand removes a job
 * from Items and from disk once the user confirms. OpenSolutionEventArgs only carries one model to
 * whoever handles it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PCLStorage;
using TorroVik.MigMagWizard.Model;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using TorroVik.Utils.Resources;
using TorroVik.Utils.CustomViews.Popup;

namespace TorroVik.MigMagWizard.OpenSolution
{
    public class OpenSolutionEventArgs
    {
        readonly MigMagModel _businessObject;
        public OpenSolutionEventArgs(MigMagModel businessObject)
        {
            _businessObject = businessObject;
        }

        public MigMagModel BusinessObject { get => _businessObject; }
    }

    public class OpenSolutionViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<MigMagModel> Items { get; set; }
        public OpenSolutionViewModel()
        {
            // Waits synchronously for the read, which runs on a worker thread, so Items is
            // complete when the constructor returns; any read or parse error surfaces here wrapped
            // in an AggregateException.
            Items = Task.Run(ReadLocalJobsAsync).Result;
        }

        public Command TapCommand
        {
            get
            {
                // Each get builds a new Command. The parameter is the tapped model, and nothing
                // changes unless the user answers yes. Then the item leaves Items first, and its
                // file, found by StorageName, is deleted only if it exists.
                return new Command(async (p) =>
                {
                    if (await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.Löschen, AppResources.Löschen_Info, AppResources.Yes, AppResources.No))
                    {
                        MigMagModel item = p as MigMagModel;
                        Items.Remove(item);
                        IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("MigMagFolder", CreationCollisionOption.OpenIfExists);
                        if (await folder.CheckExistsAsync(item.StorageName) == ExistenceCheckResult.FileExists)
                        {
                            IFile file = await folder.GetFileAsync(item.StorageName);
                            await file.DeleteAsync();
                        }
                    }
                });
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public static async Task<ObservableCollection<MigMagModel>> ReadLocalJobsAsync()
        {
            // Returns one model per file, in the order GetFilesAsync yields them. An empty or
            // newly created folder gives an empty collection, and a file that is not valid JSON
            // makes the whole read throw.
            ObservableCollection<MigMagModel> collection = new ObservableCollection<MigMagModel>();
            IFolder localFolder = FileSystem.Current.LocalStorage;
            IFolder jobsfolder = await localFolder.CreateFolderAsync("MigMagFolder", CreationCollisionOption.OpenIfExists);
            var files = await jobsfolder.GetFilesAsync();

			foreach (IFile file in files)
			{
                MigMagModel record2 = JsonConvert.DeserializeObject<MigMagModel>(await file.ReadAllTextAsync());
                collection.Add(record2);
            }
            return collection;
        }
    }
}
