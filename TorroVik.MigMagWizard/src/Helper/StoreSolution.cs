/*
 * Saves weld solutions as JSON files in a folder under the app's local storage through PCLStorage.
 * Incoming message data is parsed into MailModel and converted to MigMagModel. The model is then
 * saved either interactively, with a name prompt and an overwrite question, or in the background
 * under a given name. Both ways end in storeSolutionAsync, which stamps the name and time onto the
 * model before writing it.
 */
using Newtonsoft.Json;
using PCLStorage;
using System;
using System.Globalization;
using System.Threading.Tasks;
using TorroVik.MigMagWizard.Model;
using TorroVik.MigMagWizard.Model.Mail;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;

namespace TorroVik.MigMagWizard.Helper
{
    public class StoreSolution
    {
        /// <summary>
        /// A deserialization exception and a null conversion result both show the same wrong-format
        /// dialog and return without saving.
        /// </summary>
        public static async Task SaveSolutionAsync(string mailData)
        {
            MailModel mailModel;
            try
            {
                mailModel = JsonConvert.DeserializeObject<MailModel>(mailData);
            }
            catch (Exception)
            {
                await PopupHelper.OpenInfoAlertDialogAsync(AppResources.IdsImportExternalData, AppResources.IdsWrongFormat, AppResources.Ok);
                return;
            }
            MigMagModel model = await mailModel.GetMigMagModelAsync();
            if (model == null)
            {
                await PopupHelper.OpenInfoAlertDialogAsync(AppResources.IdsImportExternalData, AppResources.IdsWrongFormat, AppResources.Ok);
                return;
            }
            await SaveSolutionAsync(model);
        }

        /// <summary>
        /// A null result from the prompt means the user cancelled, and nothing is written.
        /// Declining to overwrite reopens the prompt with the entered name prefilled. This
        /// recursion repeats until the user picks a free name, confirms the overwrite or cancels.
        /// </summary>
        public static async Task SaveSolutionAsync(MigMagModel model, string preInput="")
        {
            string result = await PopupHelper.OpenCancellableTextInputAlertDialog(AppResources.Speichern, AppResources.InputPlaceholder, AppResources.Speichern, AppResources.Cancel, AppResources.InfoEmptyInput, preInput, 50);
            if(result != null)
            {
                IFolder rootFolder = FileSystem.Current.LocalStorage;
                IFolder folder = await rootFolder.CreateFolderAsync("MigMagFolder",
                                                                    CreationCollisionOption.OpenIfExists);
                if (await folder.CheckExistsAsync(result) == ExistenceCheckResult.FileExists)
                {
                    bool answer = await PopupHelper.OpenAskYesOrNoAlertDialog(AppResources.Überschreiben, AppResources.Überschreiben_Info, AppResources.Yes, AppResources.No);
                    if (answer)
                    {
                        await storeSolutionAsync(result, folder, model);
                    }
                    else
                    {
                        await SaveSolutionAsync(model, result);
                    }
                }
                else
                {
                    await storeSolutionAsync(result, folder, model);
                }
            }
        }

        /// <summary>
        /// The task is discarded, so the caller cannot await it or observe its exceptions. An
        /// existing file with the same name is replaced without asking.
        /// </summary>
        public static void SaveMailModel(MailModel mailModel, string solutionName)
        {
            _ = Task.Run(async () =>
            {
                IFolder rootFolder = FileSystem.Current.LocalStorage;
                IFolder folder = await rootFolder.CreateFolderAsync("MigMagFolder",
                                                                    CreationCollisionOption.OpenIfExists);
                await storeSolutionAsync(solutionName, folder, await mailModel.GetMigMagModelAsync());
            });
        }

        public static void SaveMailSerialized(string mailModel, string solutionName)
        {
            SaveMailModel(JsonConvert.DeserializeObject<MailModel>(mailModel), solutionName);
        }

        /// <summary>
        /// Changes the passed model's StorageName and StorageTime before serializing it. The "g"
        /// pattern is the culture's short date plus short time; the invariant culture is used if
        /// formatting under the current culture throws.
        /// </summary>
        private static async Task storeSolutionAsync(string result, IFolder folder, MigMagModel model)
        {
            model.StorageName = result;
            try
            {
                model.StorageTime = DateTime.Now.ToString("g");//local time
            }
            catch (Exception)
            {
                model.StorageTime = DateTime.Now.ToString("g", CultureInfo.InvariantCulture);
            }

            await PCLStorage.FileExtensions.WriteAllTextAsync(await folder.CreateFileAsync(result, CreationCollisionOption.ReplaceExisting), JsonConvert.SerializeObject(model));
        }
    }
}
