/*
 * Shows third-party entries from a view model, which is bound as the page's data context, and
 * opens an entry's license link when its row is tapped.
 */
using System;
using TorroVik.Utils.PackageList;
using Xamarin.Forms;
using TorroVik.Utils.Extensions;
using TorroVik.Utils.CustomViews;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using TorroVik.Utils;

namespace TorroVik.Utils.PackageList {
[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class ThirdPartyPage : ContentPage { // ThirdPartyPage
	ThirdPartyViewModel vm = new ThirdPartyViewModel ();
	public ThirdPartyPage ()
	{
		InitializeComponent ();
		BindingContext = vm;

		lstView.ItemTapped += (sender, e) => {
			((ListView)sender).SelectedItem = null;
			ThirdPartyModel data = (e.Item as ThirdPartyModel);
			// Entries without a license link do nothing on tap.
			if (!string.IsNullOrEmpty (data.LicenseUrl)) {
				Xamarin.Essentials.Launcher.OpenAsync (new Uri (data.LicenseUrl));
				}
		};
		}
	}
}
