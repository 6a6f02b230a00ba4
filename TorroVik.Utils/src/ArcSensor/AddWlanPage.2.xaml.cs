/*
 * Code-behind for a Xamarin.Forms page of network settings: each entry's Completed handler moves
 * focus to the next, in the order IP, subnet mask, standard gateway, DNS1, DNS2, and finishing
 * DNS2 or pressing save runs SaveCommand.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using TorroVik.Utils.ArcSensor.MachineDetails;
using FFImageLoading.Forms;
using TorroVik.Utils.Extensions;
using TorroVik.Utils.Helpers;
using TorroVik.Utils.CustomViews;

namespace TorroVik.Utils.ArcSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddWlanPage : ContentPage
    {
        public AddWlanPage ()
        {
            // Creates the XAML-declared entries that the handlers below focus.
            InitializeComponent ();
        }

        public void IP_Completed(object sender, EventArgs e)
        {
            SubnetMaskEntry.Focus();
        }

        public void SubnetMask_Completed(object sender, EventArgs e)
        {
            StandardgatewayEntry.Focus();
        }

        public void Standardgateway_Completed(object sender, EventArgs e)
        {
            DNS1Entry.Focus();
        }

        public void DNS1_Completed(object sender, EventArgs e)
        {
            DNS2Entry.Focus();
        }

        public void DNS2_Completed(object sender, EventArgs e)
        {
            // Completing the last entry saves at once, just as Save_Pressed does, passing a null
            // command parameter.
            SaveCommand.Execute(null);
        }

        public void Save_Pressed(object sender, EventArgs e)
        {
            SaveCommand.Execute(null);
        }
    }
}
