/*
 * Saves a WigModel as a JSON file in the local WigFolder under a name the user types. Cancelling
 * ends the flow. If the name already exists the user is asked whether to overwrite, and declining
 * reopens the dialog with that name prefilled, repeating until the user saves or cancels.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PCLStorage;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;
using TorroVik.WigWizard.ViewModel;

namespace TorroVik.WigWizard.Helper
{
    public class StoreSolution
    {
        public async static Task SaveSolutionAsync(WigModel model, string preInput = "")
        {
            string result = await PopupHelper.OpenCancellableTextInputAlertDialog(AppResources.Speichern, 
                                AppResources.InputPlaceholder, AppResources.Speichern,
                                AppResources.Cancel, AppResources.InfoEmptyInput, preInput, 50);

            // A null result is treated as cancel, and nothing is written.
            if (result != null)
            {
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("WigFolder", CreationCollisionOption.OpenIfExists);
                if (await folder.CheckExistsAsync(result) == ExistenceCheckResult.FileExists)
                {
                    if (await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.Überschreiben, AppResources.Überschreiben_Info, AppResources.Yes, AppResources.No))
                    {
                        await storeSolutionAsync(result, folder, model);
                    }
                    else
                    {
                        // Recursive retry in which preInput now holds the rejected name.
                        await SaveSolutionAsync(model, result);
                    }
                }
                else
                {
                    await storeSolutionAsync(result, folder, model);
                }
            }
        }

        private async static Task storeSolutionAsync(string result, IFolder folder, WigModel model)
        {
            // StorageName and StorageTime are set before serializing, so both end up in the JSON.
            // StorageName must equal the file name for the delete in OpenSolutionViewModel to find
            // the file.
            model.StorageName = result;
            try
            {
                // "g" is the current culture's short date plus short time; if formatting throws,
                // the invariant culture's pattern is used instead.
                model.StorageTime = DateTime.Now.ToString("g");
            }
            catch (Exception)
            {
                model.StorageTime = DateTime.Now.ToString("g", CultureInfo.InvariantCulture);
            }
            // ReplaceExisting is what lets a confirmed overwrite replace the old file.
            IFile file = await folder.CreateFileAsync(result, CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(JsonConvert.SerializeObject(model));
        }
    }
}
