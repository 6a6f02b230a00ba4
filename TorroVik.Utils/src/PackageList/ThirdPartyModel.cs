namespace TorroVik.Utils.PackageList
{
    public class ThirdPartyModel
    {
        /// <summary>
        /// Gets an sets the package name
        /// </summary>
        /// <value>The name of the package.</value>
        public string PackageName { get; set; }
        /// <summary>
        /// Gets an sets the authors
        /// </summary>
        /// <value>The autoren.</value>
        public string Autoren { get; set; }
        /// <summary>
        /// Gets an sets the Url to the license
        /// </summary>
        /// <value>The license URL.</value>
        public string LicenseUrl { get; set; }

        public ThirdPartyModel(string packageName, string autoren, string licenseUrl)
        {
            this.PackageName = packageName;
            this.Autoren = autoren;
            this.LicenseUrl = licenseUrl;
        }
    }

}
