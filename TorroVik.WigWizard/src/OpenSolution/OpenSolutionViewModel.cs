/*
 * View model for the saved solutions: on construction it loads every file in the local WigFolder
 * as a WigModel into Items. TapCommand asks for confirmation, then removes the tapped item from
 * the list and deletes the file named by its StorageName.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.WigWizard.ViewModel;
using Xamarin.Forms;
using Newtonsoft.Json;
using TorroVik.Utils.Resources;
using PCLStorage;

namespace TorroVik.WigWizard.OpenSolution
{
    public class OpenSolutionViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<WigModel> Items { get; set; }

        public OpenSolutionViewModel()
        {
            // Blocks the constructing thread until every file has been read, and any exception
            // from the read reaches the caller wrapped in an AggregateException.
            Items = Task.Run(() => ReadLocalJobsAsync()).Result;
        }

        public Command TapCommand
        {
            get
            {
                // The getter builds a new Command each time it is read.
                return new Command(async (p) =>
                {
                    if (await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.Löschen, AppResources.Löschen_Info, AppResources.Yes, AppResources.No))
                    {
                        WigModel item = p as WigModel;
                        // The item leaves Items before the file is touched, and if the file is
                        // already gone the existence check below skips the delete.
                        Items.Remove(item);

                        //Remove from storage
                        IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("WigFolder", CreationCollisionOption.OpenIfExists);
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
            // With no argument, CallerMemberName fills name with the calling member's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public static async Task<ObservableCollection<WigModel>> ReadLocalJobsAsync()
        {
            ObservableCollection<WigModel> list = new ObservableCollection<WigModel>();
            IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("WigFolder", CreationCollisionOption.OpenIfExists);
            var files = await folder.GetFilesAsync();

            // Each file is parsed as a WigModel in the order GetFilesAsync returns them, and an
            // empty folder yields an empty collection.
            foreach (IFile file in files)
            {
                string json = await file.ReadAllTextAsync();
                WigModel model = JsonConvert.DeserializeObject<WigModel>(json);
                list.Add(model);
            }

            return list;
        }
    }
}
