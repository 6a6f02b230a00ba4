/*
 * Moves keyboard focus through the LAN settings entries in a fixed order, IP, subnet mask,
 * gateway, DNS1 and then DNS2, each time an entry is completed. The last entry gives up focus
 * instead.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupLan : ContentView
    {
        public SetupLan()
        {
            // Must run before any handler, because it creates the named entry fields those
            // handlers use.
            InitializeComponent();
        }

        void IP_Completed(object sender, EventArgs e)
        {
            this.SubnetMaskEntry.Focus();
        }

        void SubnetMask_Completed(object sender, EventArgs e)
        {
            this.StandardgatewayEntry.Focus();
        }

        void Standardgateway_Completed(object sender, EventArgs e)
        {
            this.DNS1Entry.Focus();
        }

        void DNS1_Completed(object sender, EventArgs e)
        {
            this.DNS2Entry.Focus();
        }

        void DNS2_Completed(object sender, EventArgs e)
        {
            // Ends the chain here, since no entry follows DNS2.
            this.DNS2Entry.Unfocus();
        }
    }
}
