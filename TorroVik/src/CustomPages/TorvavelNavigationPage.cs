using System;
using System.Threading.Tasks;
using TorroVik.Utils.Firebase;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace TorroVik.CustomPages
{
    //Inherit from NavigationPage, this page style was used every time before, 
    //so this is actually a "custom page", even tough this page only changes one single thing for now.
    public class TorvavelNavigationPage : NavigationPage
    {
        public TorvavelNavigationPage(Page root) : base(root)
        {
            //Get style from app.xaml
            BarBackgroundColor = (Color)Application.Current.Resources["TorvavelBarBackground"];
            BarTextColor = (Color)Application.Current.Resources["TextWhite"];
            //Use safe area
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<iOS>(), true);
        }

        public static async Task ShowWebInterfaceAsync(INavigation navigation)
        {
            ControlTemplate template = Application.Current.Resources["SubWindowTemplate"] as ControlTemplate;
            var machineSelect = new Torvavel.MCUConnect.UI.MachineSelect(template, Torvavel.MCUConnect.MachineServices.WEBInterface);
            machineSelect.ControlTemplate = template;
            machineSelect.MachineSelected += async (ms_s, ms_e) =>
            {
                var browser = new Torvavel.MCUConnect.UI.MachineBrowser(ms_e.Connection, template);
                browser.Closed += (b_s, b_e) =>
                {
                    if (b_s == browser)
                    {
                        browser.Dispose();
                    }
                };
                await navigation.PushAsync(browser);
                FirebaseAnalytics.LogConnected2SQ();
                navigation.RemovePage(machineSelect);
            };
            await navigation.PushAsync(machineSelect);
            FirebaseAnalytics.LogStartWebinterface();
        }
    }
}
