/*
 * Supplies selection data: a fixed list of base materials, plus lists that Json.NET deserializes
 * from JSON files embedded in the assembly. Each Get method reads and parses its resource again on
 * every call. Callers that search the results, such as the key and product-name lookups in
 * MailModel, therefore reread the file on each lookup.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;
using TorroVik.MigMagWizard.Model;
using TorroVik.Utils.Enums;

namespace TorroVik.MigMagWizard.Helper
{
    public class Components
    {
        public static List<Enum_Grundmaterial> GetBaseMaterials()
        {
            List<Enum_Grundmaterial> materials = new List<Enum_Grundmaterial>()
            {
                Enum_Grundmaterial.Sonstige_HSS,
                Enum_Grundmaterial.Stahl,
                Enum_Grundmaterial.Alu,
                Enum_Grundmaterial.CrNi,
                Enum_Grundmaterial.Cu
            };

            return materials;
        }

        public static List<Fillers> GetFillerTypes(string fileName)
        {
            return JsonConvert.DeserializeObject<List<Fillers>>(readJSON(fileName));
        }

        public static List<QrMaterial> GetQRBaseMaterials(string fileName)
        {
            return JsonConvert.DeserializeObject<List<QrMaterial>>(readJSON(fileName));

        }

        public static List<QrFiller> GetQRFillerMaterials(string fileName)
        {
            return JsonConvert.DeserializeObject<List<QrFiller>>(readJSON(fileName));

        }

        public static List<QrGas> GetQRGas(string fileName)
        {
            return JsonConvert.DeserializeObject<List<QrGas>>(readJSON(fileName));
        }

        /// <summary>
        /// The resource name is the Files prefix plus fileName plus ".json", and it is
        /// case-sensitive. For a missing resource, GetManifestResourceStream returns null and the
        /// StreamReader constructor then throws ArgumentNullException.
        /// </summary>
        private static string readJSON(string fileName)
        {
            var assembly = typeof(Components).Assembly;
            string json = "";
            using (var stream = assembly.GetManifestResourceStream("TorroVik.MigMagWizard.Files." + fileName + ".json"))
            using (var reader = new System.IO.StreamReader(stream))
            {
                json = reader.ReadToEnd();
            }
            return json;
        }
    }
}
