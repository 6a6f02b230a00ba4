/*
 * Reads the machine family table from a JSON file embedded in the assembly and maps a machine's
 * article number to its family. Newtonsoft fills the public members by name, and GetFamily scans
 * the families in file order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace TorroVik.Utils.JobUpload
{
    public class MachineJobtypes
    {
        public List<MachineFamily> MachineFamilies;

        public static MachineJobtypes LoadFromResource()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = "TorroVik.Utils.JobUpload.Files.MachineJobtypes.json";
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<MachineJobtypes>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Returns the first family that has an entry which is an ordinal prefix of ArticleNumber,
        /// so the JSON order decides between overlapping prefixes; returns null if none matches.
        /// Example: entry "12" matches "12345".
        /// </summary>
        public MachineFamily GetFamily(string ArticleNumber)
        {
            foreach(var a in MachineFamilies)
            {
                foreach(var nr in a.ArticleNumbers)
                {
                    if(ArticleNumber.StartsWith(nr.ArticleNumber, StringComparison.Ordinal))
                    {
                        return a;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// One entry of the JSON table: the article numbers of the family, two job type flags, and
        /// the licences and image version listed for it.
        /// </summary>
        public class MachineFamily
        {
            public string Name { get; set; }
            public List<ArticleNumberValue> ArticleNumbers { get; set; }
            public bool MigJobType1 { get; set; }
            public bool TigJobType5 { get; set; }
            public List<ArticleNumberValue> NeededLicences { get; set; }
            public VersionValue NeededImageVersion { get; set; }

            #region definition of value classes from the json parser
            public class ArticleNumberValue
            {
                public string ArticleNumber { get; set; }
                public string Name { get; set; }
            }
            public class VersionValue
            {
                public int Major { get; set; }
                public int Minor { get; set; }
                public int Build { get; set; }
            }
            #endregion
        }
    }
}
