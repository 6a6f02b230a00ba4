/*
 * Loads synergic line data into the synergicLines property. Both async read methods look for a
 * file inside a "SqData" folder in PCLStorage local storage and deserialize its JSON text with
 * Json.NET. If either the folder or the file is missing, they call readLocalBackup, which reads
 * the matching JSON resource embedded in the assembly. Every read replaces the property, so the
 * last one to finish decides its contents. ReadSynergicLinesFinished expects that data and posts
 * one action to the main thread per loaded line.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using PCLStorage;
using Newtonsoft.Json;
using Xamarin.Forms;

using System.Reflection;
using System.IO;
using System.Collections.Concurrent;
using Torvavel.Tpsi;
using Torvavel.Synergiclines;
using TorroVik.Utils.Enums;

namespace TorroVik.Utils
{
    public class SynergicLineHelper
    {
        #region Synergic lines
        /// <summary>
        /// Stays null until one of the read methods has completed.
        /// </summary>
        public Synergiclines synergicLines { get; set; }

        public async Task ReadFullLocalSynergicFilesAsync()
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;

            ExistenceCheckResult Result =
            await rootFolder.CheckExistsAsync("SqData");

            // Only a folder result counts; a missing entry or a file named "SqData" falls back to
            // the embedded resource.
            if (Result.Equals(ExistenceCheckResult.FolderExists))
            {
                IFolder folder =
                await rootFolder.GetFolderAsync("SqData");

                Result = await folder.CheckExistsAsync("synergiclines_full");

                // Only a file result is read; any other result uses the embedded full resource
                // instead.
                if (Result.Equals(ExistenceCheckResult.FileExists))
                {
                    IFile file =
                        await folder.GetFileAsync("synergiclines_full");

                    string contents = await file.ReadAllTextAsync();

                    synergicLines =
                        JsonConvert.DeserializeObject<Synergiclines>(contents);
                }
                else
                {
                    readLocalBackup("TorroVik.Utils.SynergicLines.MigMag.synergiclines_full.json");
                }
            }
            else
            {
                readLocalBackup("TorroVik.Utils.SynergicLines.MigMag.synergiclines_full.json");
            }
        }

        /// <summary>
        /// Follows the same lookup and fallback order as the full read, but with the optimized file
        /// and resource names, and writes to the same property.
        /// </summary>
        public async Task ReadOptimizedLocalSynergicFilesAsync()
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;

            ExistenceCheckResult Result =
            await rootFolder.CheckExistsAsync("SqData");

            if (Result.Equals(ExistenceCheckResult.FolderExists))
            {
                IFolder folder =
                await rootFolder.GetFolderAsync("SqData");

                Result = await folder.CheckExistsAsync("synergiclines_optimized");

                if (Result.Equals(ExistenceCheckResult.FileExists))
                {
                    IFile file =
                        await folder.GetFileAsync("synergiclines_optimized");

                    string contents = await file.ReadAllTextAsync();

                    synergicLines =
                        JsonConvert.DeserializeObject<Synergiclines>(contents);
                }
                else
                {
                    readLocalBackup("TorroVik.Utils.SynergicLines.MigMag.synergiclines_optimized.json");
                }
            }
            else
            {
                readLocalBackup("TorroVik.Utils.SynergicLines.MigMag.synergiclines_optimized.json");
            }
        }

        /// <summary>
        /// A resource name not found in the assembly gives a null stream, and the StreamReader
        /// constructor then throws, so the property is left unchanged.
        /// </summary>
        private void readLocalBackup(string backup)
        {
            var assembly = typeof(SynergicLineHelper).GetTypeInfo().Assembly;

            string result = "";

            using (Stream stream = assembly.GetManifestResourceStream(backup))
            using (StreamReader reader = new StreamReader(stream))
            {
                result = reader.ReadToEnd().ToString();
            }

            this.synergicLines = JsonConvert.DeserializeObject<Synergiclines>(result);
        }

        void ReadSynergicLinesFinished()
        {
            // Must run only after a read has set synergicLines; while it is null, this loop
            // throws.
            foreach (Synergiclines.Synergicline synergicLine in synergicLines.synergiclines)
            {
                System.Action doc = () =>
                {
                };

                // Queues the action and returns without waiting for it to run.
                Device.BeginInvokeOnMainThread(doc);
            }


        }

        #endregion
    }

}
