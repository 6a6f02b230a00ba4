/*
 * Returns the cached tags or constants text that SqData wrote into the local SqData folder. When
 * the folder or the file is missing, it falls back to a copy embedded in this assembly. Both
 * getters follow the same check-then-read path and share readLocalBackup for the fallback.
 */
using System;
using PCLStorage;
using System.Threading.Tasks;
using System.Reflection;
using System.IO;
using Xamarin.Forms;

namespace TorroVik.Utils.AzureSqData
{
    public static class SqDataHelper
    {
        public static async Task<string> GetTagsAsync()
        {
            var rootFolder = FileSystem.Current.LocalStorage;
            // CheckExistsAsync tells a folder from a file, so a file named SqData also leads to
            // the backup.
            var checkSqDataFolder = await rootFolder.CheckExistsAsync("SqData");
            if (checkSqDataFolder == ExistenceCheckResult.FolderExists)
            {
                var folderSqData = await rootFolder.GetFolderAsync("SqData");
                // This name must match the one SqData.updateAsync writes for this file.
                var checkFileExists = await folderSqData.CheckExistsAsync("tagsFile");
                if (checkFileExists == ExistenceCheckResult.FileExists)
                {
                    var file = await folderSqData.GetFileAsync("tagsFile");
                    return await file.ReadAllTextAsync();
                }
                else
                {
                    return readLocalBackup("TorroVik.Utils.AzureSqData.BackUpFiles.tags.xml");
                }
            }
            else
            {
                return readLocalBackup("TorroVik.Utils.AzureSqData.BackUpFiles.tags.xml");
            }
        }

        public static async Task<string> GetConstantsAsync()
        {
            var rootFolder = FileSystem.Current.LocalStorage;
            var checkSqDataFolder = await rootFolder.CheckExistsAsync("SqData");
            if (checkSqDataFolder == ExistenceCheckResult.FolderExists)
            {
                var folderSqData = await rootFolder.GetFolderAsync("SqData");
                var checkFileExists = await folderSqData.CheckExistsAsync("constantFile");
                if (checkFileExists == ExistenceCheckResult.FileExists)
                {
                    var file = await folderSqData.GetFileAsync("constantFile");
                    return await file.ReadAllTextAsync();
                }
                else
                {
                    return readLocalBackup("TorroVik.Utils.AzureSqData.BackUpFiles.constants.xml");
                }
            }
            else
            {
                return readLocalBackup("TorroVik.Utils.AzureSqData.BackUpFiles.constants.xml");
            }
        }

        /// <summary>
        /// The name must be a resource embedded in this assembly; GetManifestResourceStream returns
        /// null for an unknown name, and StreamReader then throws instead of returning text.
        /// </summary>
        private static string readLocalBackup(string backup)
        {
            var assembly = typeof(SqDataHelper).Assembly;
            using (var stream = assembly.GetManifestResourceStream(backup))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
