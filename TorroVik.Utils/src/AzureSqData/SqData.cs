/*
 * Keeps three data files from a remote blob store cached in the app's local SqData folder. Each
 * file is downloaded only when its server-side ETag differs from the one saved in
 * Application.Current.Properties. RequestSqDataAsync checks the files in a fixed order
 * (synergiclines, constants, tags) and awaits each check before starting the next. For each file,
 * getEtagAsync fetches headers first; when the tags differ or none is saved, getContentAsync
 * downloads the body and the body is written to disk. The new ETag is saved only after that write,
 * so an interrupted update is retried on the next call.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Torvavel.Synergiclines;
using Newtonsoft.Json;
using PCLStorage;
using Xamarin.Forms;

namespace TorroVik.Utils.AzureSqData
{
    /// <summary>
    /// All members are static, so the URL fields and the property keys written here are shared by
    /// every call, and the keys are read back on the next run.
    /// </summary>
    public class SqData
    {
        // The storage server's address is a setting: TORROVIK_SQDATA_URL, else the public storage.
        private static string baseUrl = Environment.GetEnvironmentVariable("TORROVIK_SQDATA_URL") ?? "https://sqdata-storage.example/public/";
        /// <summary>
        /// File names are resolved relative to baseUrl, which must end with '/' so that a name is
        /// appended after its last segment instead of replacing it.
        /// </summary>
        private static string constantsUrl = "constants.xml";
        private static string synergiclynesUrl = "synergiclines.json";
        private static string tagsUrl = "tags.xml";

        /// <summary>
        /// getEtagAsync appends this to a file name so the request asks for the blob's metadata
        /// instead of its body; the ETag is then taken from the response headers.
        /// </summary>
        private static string metadataUrl = "?comp=metadata";

        /// <summary>
        /// Central method for SQ data requests from Blob.
        /// </summary>
        public static async Task RequestSqDataAsync()
        {
            // Synergiclines are requested first.
            var synergiclinesEtag = await getEtagAsync(synergiclynesUrl);
            // A missing key means no version was ever saved, for example on first launch, so the
            // file is downloaded unconditionally.
            if (Application.Current.Properties.ContainsKey("synergiclinesEtag"))
            {
                string storedEtag_SyCls = Application.Current.Properties["synergiclinesEtag"] as string;
                // A null ETag (the request threw) or an empty one (no header) also differs from a
                // saved value, so an update is attempted; nothing is stored unless the download
                // returns content.
                if (synergiclinesEtag != storedEtag_SyCls)
                {
                    await updateSynergiclinesAsync(synergiclinesEtag);
                }
            }
            else
            {
                await updateSynergiclinesAsync(synergiclinesEtag);
            }



            // Constant file is requested.
            var constantsEtag = await getEtagAsync(constantsUrl);
            if (Application.Current.Properties.ContainsKey("constantsEtag"))
            {
                string storedEtag_Cnst = Application.Current.Properties["constantsEtag"] as string;
                if (constantsEtag != storedEtag_Cnst)
                {
                    await updateAsync(constantsUrl, "constantFile", constantsEtag, "constantsEtag");
                }
            }
            else
            {
                await updateAsync(constantsUrl, "constantFile", constantsEtag, "constantsEtag");
            }

            // Tags file is requested.
            var tagsEtag = await getEtagAsync(tagsUrl);
            if (Application.Current.Properties.ContainsKey("tagsEtag"))
            {
                string storedEtag_Tags = Application.Current.Properties["tagsEtag"] as string;
                if (tagsEtag != storedEtag_Tags)
                {
                    await updateAsync(tagsUrl, "tagsFile", tagsEtag, "tagsEtag");
                }
            }
            else
            {
                await updateAsync(tagsUrl, "tagsFile", tagsEtag, "tagsEtag");
            }
        }

        /// <summary>
        /// Update method for azure Sq data.
        /// </summary>
        /// <param name="UrlFromFile">File to be downloaded.</param>
        /// <param name="fileName">Name of the local file.</param>
        /// <param name="etag">ETag from Azure of the file that will be stored to device. (version.)</param>
        /// <param name="etagStorageName">Name of the etag in local storage to be saved or updated.</param>
        /// <returns>N/A</returns>
        static async Task updateAsync(string UrlFromFile, string fileName, string etag, string etagStorageName)
        {
            // getContentAsync gives null on an exception and an empty string on an error status;
            // both skip the write and leave the old file and saved ETag in place.
            string content = await getContentAsync(UrlFromFile);
            if (!String.IsNullOrEmpty(content))
            {
                var parent = FileSystem.Current.LocalStorage;
                var folder = await parent.CreateFolderAsync("SqData", CreationCollisionOption.OpenIfExists);
                var file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                await file.WriteAllTextAsync(content);

                // The ETag is recorded only after the file is written, so a failure before this
                // point keeps the old tag and the next RequestSqDataAsync retries the download.
                Application.Current.Properties[etagStorageName] = etag;
                await Application.Current.SavePropertiesAsync();
            }

        }
        /// <summary>
        /// Update method for azure Synergicline data, as they need pre and post processing.
        /// </summary>
        /// <param name="etag">ETag from Azure of the file that will be stored to device. (version.)</param>
        /// <returns>N/A</returns>
        static async Task updateSynergiclinesAsync(string etag)
        {
            string content = await getContentAsync(synergiclynesUrl);
            if (!String.IsNullOrEmpty(content))
            {
                var parent = FileSystem.Current.LocalStorage;
                var folder = await parent.CreateFolderAsync("SqData", CreationCollisionOption.OpenIfExists);
                // The unfiltered download is kept as synergiclines_full; only the filtered result
                // built below goes into synergiclines_optimized.
                var file = await folder.CreateFileAsync("synergiclines_full", CreationCollisionOption.ReplaceExisting);
                await file.WriteAllTextAsync(content);

                var parsed = JsonConvert.DeserializeObject<Synergiclines>(content);

                // Only select synergiclines which are valid.
                parsed.synergiclines.RemoveAll(x => x.replacedBy != 0 ||
                                                    x.@private ||
                                                    x.powersourcesDefault.First() == 1 ||
                                                    x.gas == "invalid" ||
                                                    x.property.Contains("TWIN"));


                Synergiclines parsedSelection = new Synergiclines();
                foreach (var synery in parsed.synergiclines)
                {
                    var diameter = synery.diameter;
                    // Reads the first two diameter entries, so each remaining line must have at
                    // least two; a line is kept only if neither of those is named invalide.
                    if (diameter[0].name != "invalide" && diameter[1].name != "invalide")
                    {
                        parsedSelection.synergiclines.Add(synery);
                    }
                }

                Synergiclines oem = new Synergiclines();
                foreach (var line in parsedSelection.synergiclines)
                {
                    foreach (var oemEntry in line.oems)
                    {
                        // Matches on the ID's invariant-culture text rather than its numeric
                        // value, and only for entries with an empty license list. A line is added
                        // once per matching entry, so a line with two such entries appears twice
                        // in the result.
                        if (oemEntry.ID.ToString(System.Globalization.CultureInfo.InvariantCulture) == "4.5E+35" &&
                        oemEntry.licenseRequired.Count == 0)
                        {
                            oem.synergiclines.Add(line);
                        }
                    }
                }

                // Store file with all synerglines - valid & cleared.
                var file2 = await folder.CreateFileAsync("synergiclines_optimized", CreationCollisionOption.ReplaceExisting);

                string synerglinesJson = JsonConvert.SerializeObject(oem);
                await file2.WriteAllTextAsync(synerglinesJson);

                // Saved last, as in updateAsync, so both files are written before this version is
                // marked current.
                Application.Current.Properties["synergiclinesEtag"] = etag;
                await Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Reads etag for file from BLOB.
        /// </summary>
        /// <param name="dataUrl">fileName</param>
        /// <returns>etag for the file.</returns>
        static async Task<String> getEtagAsync(string dataUrl)
        {
            try
            {
                // The token source and HttpClient.Timeout both allow 10 seconds; whichever fires
                // first raises an exception, which the catch below turns into null.
                using (var timeout = new CancellationTokenSource(10000))
                {
                    using (var client = new HttpClient()
                    {
                        Timeout = TimeSpan.FromMilliseconds(10000),
                        BaseAddress = new System.Uri(baseUrl)
                    })
                    using (var response = await client.GetAsync(dataUrl + metadataUrl, timeout.Token))
                    {
                    if (response.IsSuccessStatusCode)
                    {
                        foreach (var header in response.Headers)
                        {
                            // The key is compared case-sensitively, and only the header's first
                            // value is returned.
                            if (header.Key == "ETag")
                            {
                                return header.Value.ElementAt(0);
                            }
                        }
                    }
                    // An empty string signals a non-success status or a missing ETag header; null,
                    // by contrast, signals an exception.
                    return "";
                    }
                }
            } catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Reads file content from BLOB.
        /// </summary>
        /// <param name="dataUrl">fileName</param>
        /// <returns>file content.</returns>
        static async Task<String> getContentAsync(string dataUrl)
        {
            try
            {
                using (var timeout = new CancellationTokenSource(10000))
                {
                // Uses the same 10-second limits and base address as getEtagAsync, but requests
                // the file name without the metadata query, so the body comes back.
                using (var client = new HttpClient()
                {
                    Timeout = TimeSpan.FromMilliseconds(10000),
                    BaseAddress = new System.Uri(baseUrl)
                })
                using (var response = await client.GetAsync(dataUrl, timeout.Token))
                {

                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                // Returns empty for an error status and null (below) for an exception; callers
                // treat both as no content.
                return "";
                }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }


        }
    }
}
