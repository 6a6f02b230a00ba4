/*
 * Builds a bindable list of third-party license entries from an embedded text resource when
 * constructed, then appends one fixed entry. The resource is read as records: a non-empty name
 * line followed by two lines whose text after the first ": " gives the author and the link. Blank
 * lines between records are skipped.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace TorroVik.Utils.PackageList
{
    public class ThirdPartyViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<ThirdPartyModel> license { get; set; }
        public ThirdPartyViewModel()
        {
            license = new ObservableCollection<ThirdPartyModel>();
            using (var inputStream = typeof(ThirdPartyViewModel).Assembly.GetManifestResourceStream("TorroVik.Utils.PackageList.ThirdPartyLicenseOverview.txt"))
            using (var reader = new StreamReader(inputStream))
            {
                string packageName;
                while ((packageName = reader.ReadLine()) != null)
                {
                    if (string.IsNullOrEmpty(packageName))
                        continue;

                    // Both following lines must exist and contain ": "; otherwise reading fails
                    // with an exception.
                    var author = reader.ReadLine().Split(new string[] { ": " }, StringSplitOptions.None)[1];
                    var link = reader.ReadLine().Split(new string[] { ": " }, StringSplitOptions.None)[1];
                    license.Add(new ThirdPartyModel(packageName, author, link));
                }
            }

            license.Add(new ThirdPartyModel("ionicons", "Ionic Framework team", "https://github.com/ionic-team/ionicons"));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
}
