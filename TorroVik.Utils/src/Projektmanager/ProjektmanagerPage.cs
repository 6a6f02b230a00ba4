/*
 * The project manager, reached only by a logged-in user: it stores a solution of a given type, or
 * lists the stored files and raises openFile for the chosen one. Its online storage is a server
 * that can't be had here: the files are kept in the app's local storage, one folder per kind.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PCLStorage;
using TorroVik.Projektmanager.Helper;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;
using Xamarin.Forms;

namespace TorroVik.Projektmanager
{
    public class ProjektmanagerPage : ContentPage
    {
        public event EventHandler<OpenFileEventArgs> openFile;

        /// <summary>Asks a name, stores content of the given type under it and goes back.</summary>
        public ProjektmanagerPage(Enum_DataType type, string content)
        {
            Title = AppResources.ProjektverwaltungSpeichern;
            dataType = type;
            solution = content;
        }

        /// <summary>Lists the stored files of the given type to open one; the WIG wizard also passes
        /// which file actions to offer and a start folder.</summary>
        public ProjektmanagerPage(string title, Enum_DataType type, string info, bool closeOnOpen = false,
            bool canDelete = false, bool canRename = false, bool canCreateFolder = false, string folder = "")
        {
            Title = title;
            dataType = type;
            this.closeOnOpen = closeOnOpen;
            fileList.ItemTapped += async (sender, e) => await OpenAsync((string)e.Item);
            Content = new StackLayout { Children = { new Label { Text = info, Margin = 20 }, fileList } };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (solution == null)
            {
                fileList.ItemsSource = (await (await GetFolderAsync()).GetFilesAsync()).Select(file => file.Name).ToList();
                return;
            }
            string content = solution;
            solution = null;
            string name = await PopupHelper.OpenCancellableTextInputAlertDialog(AppResources.Speichern, AppResources.InputPlaceholder, AppResources.Speichern, AppResources.Cancel, AppResources.InfoEmptyInput, "", 50);
            if (name != null)
                await (await (await GetFolderAsync()).CreateFileAsync(name, CreationCollisionOption.ReplaceExisting)).WriteAllTextAsync(content);
            await Navigation.PopAsync(false);
        }

        private async Task OpenAsync(string name)
        {
            string content = await (await (await GetFolderAsync()).GetFileAsync(name)).ReadAllTextAsync();
            openFile?.Invoke(this, new OpenFileEventArgs(new ProjektFile { Type = dataType, Content = content }));
            if (closeOnOpen)
                await Navigation.PopAsync(false);
        }

        /// <summary>The select pages ask for the project and solution kinds, which hold the same models
        /// that the wizards store as MigMag and Wig: both kinds share one folder.</summary>
        private async Task<IFolder> GetFolderAsync()
        {
            Enum_DataType kind = dataType == Enum_DataType.MigMagWizardProject ? Enum_DataType.MigMag
                : dataType == Enum_DataType.WigSolution ? Enum_DataType.Wig : dataType;
            IFolder root = await FileSystem.Current.LocalStorage.CreateFolderAsync("Projektmanager", CreationCollisionOption.OpenIfExists);
            return await root.CreateFolderAsync(kind.ToString(), CreationCollisionOption.OpenIfExists);
        }

        private readonly Enum_DataType dataType;
        private readonly bool closeOnOpen;
        private readonly ListView fileList = new ListView();
        private string solution;
    }
}
