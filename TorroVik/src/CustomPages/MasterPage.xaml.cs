/*
 * Builds the side-menu page: it binds to a new MasterViewModel, shows the app version and build
 * from a platform service, and on iOS pads the parameter stack for the safe area.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.CustomPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        public MasterPage()
        {
            InitializeComponent();
            BindingContext = new SideMenu.MasterViewModel();
            // Example: version "1.2" with build 34 displays as "V 1.2 B 34".
            string version = DependencyService.Get<DependecyServices.IAppVersion>().GetVersion();
            long build = DependencyService.Get<DependecyServices.IAppVersion>().GetBuild();
            Version.Text = "V " + version + " B " + build;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs on every size change, so a rotation recomputes the margin.
            if (Device.RuntimePlatform == "iOS")
            {
                var insets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
                // A left inset of 44 gives a left margin of 64. Top and right stay at 20.
                ParameterStack.Margin = new Thickness(20 + insets.Left, 20, 20, insets.Bottom);
            }
        }
    }
}
