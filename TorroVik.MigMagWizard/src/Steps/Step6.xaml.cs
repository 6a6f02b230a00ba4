/*
 * Lets the user pick one of seven welding positions by tapping coloured boxes, then moves the
 * wizard on through MessagingCenter "ShowContent" messages that carry a target step number. Each
 * tap resets all boxes to blue and paints the tapped one green. The chosen code is kept in a field
 * and is written to the bound MigMagModel only when Next is pressed. PF is blocked and left
 * uncoloured for the Puls process, and for PMC unless the property is "mix". StartView needs the
 * BindingContext to be set, since it preselects PA and fixes PF's colour.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorroVik.Utils.Enums;

using TorroVik.MigMagWizard;
using TorroVik.MigMagWizard.Model;
using TorroVik.MigMagWizard.ViewModel.SubViewModels;

namespace TorroVik.MigMagWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step6 : ContentView
    {
        /// <summary>
        /// Holds the last accepted position code and stays null until tapClicked accepts a tap,
        /// such as StartView's PA preselection.
        /// </summary>
        String pos;

        public Step6()
        {
            InitializeComponent();
            // Back always goes to step 5 and leaves the model's Position unchanged.
            Back6.Clicked += (a, b) => NextStep(5);
            Next6.Clicked += (a, b) => NextViewDetail();

            // The sender is the view the recognizer is attached to, and tapClicked paints it
            // green, so each recognizer must sit on its matching box.
            tapPD.Tapped += (s, e) => tapClicked(s, "PD");
            tapPC.Tapped += (s, e) => tapClicked(s, "PC"); 
            tapPB.Tapped += (s, e) => tapClicked(s, "PB"); 
            tapPE.Tapped += (s, e) => tapClicked(s, "PE"); 
            tapPA.Tapped += (s, e) => tapClicked(s, "PA"); 
            tapPF.Tapped += (s, e) => tapClicked(s, "PF"); 
            tapPG.Tapped += (s, e) => tapClicked(s, "PG"); 
        }

        void tapClicked(object s, String position)
        {
            // A blocked PF tap returns before pos or any colour changes, so the previous selection
            // stays green.
            if ((((MigMagModel)BindingContext).Process == "Puls") && (position == "PF")) return;
            if ((((MigMagModel)BindingContext).Process == "PMC") && (((MigMagModel)BindingContext).Property != "mix") && position == "PF") return;
            pos = position;
            // The reset must come first so that only the tapped box ends up green.
            setAllBoxBlue();
            (s as BoxView).BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["TorvavelGreen"];
        }
        void setAllBoxBlue()
        {
            Color lightBlue = (Color)Xamarin.Forms.Application.Current.Resources["TorvavelBlue"];
            PD.BackgroundColor = lightBlue;
            PC.BackgroundColor = lightBlue;
            PB.BackgroundColor = lightBlue;
            PE.BackgroundColor = lightBlue;
            PA.BackgroundColor = lightBlue;
            if (((MigMagModel)BindingContext).Process != "Puls") // Beim Puls-Prozess muss die PF-Position unzugänglich sein
            {
                if (((MigMagModel)BindingContext).Process == "PMC") // Beim PMC-Prozess ist die PF-Position nur mit der Mix-Eigenschaft zugänglich
                {
                    if (((MigMagModel)BindingContext).Property == "mix")
                        PF.BackgroundColor = lightBlue;
                }
                else
                    PF.BackgroundColor = lightBlue; // Im normalen Prozess ist die PF-Position zugänglich
            }
            PG.BackgroundColor = lightBlue;
        }

        void NextStep(int i)
        {
            MessagingCenter.Send((object)this, "ShowContent", i);
        }
        void NextViewDetail()
        {
            Enum_Nahtform value = ((MigMagModel)BindingContext).Seamtype;
            ((MigMagModel)BindingContext).Position = pos;
            // A fillet weld in PA, PD or PF gets one layer with a single BeadModel built from 100
            // and the chosen position, and jumps to step 7. Every other seam type shows subtitle 6
            // and goes to step 66.
            if (value == Enum_Nahtform.Kehlnaht_PA || value == Enum_Nahtform.Kehlnaht_PD
                || value == Enum_Nahtform.Kehlnaht_PF) // Kehlnaht: eine Lage mit einer Raupe automatisch einstellen
            {
                ((MigMagModel)BindingContext).Layer = 1;
                ((MigMagModel)BindingContext).Beads = new BeadModel[1];
                ((MigMagModel)BindingContext).Beads[0] = new BeadModel(100, pos);
                NextStep(7);
            }
            else
            {
                MessagingCenter.Send((object)this, "ShowSubTitle", (int)6); // schweissposition
                NextStep(66);
            }
        }

        internal void StartView()
        {
            // setAllBoxBlue leaves PF untouched when it is blocked, so the branches below set PF's
            // colour explicitly and make it transparent where it can't be chosen.
            tapClicked(PA, "PA"); // Index Position A als Default auswählen
            if (((MigMagModel)BindingContext).Process == "Puls")
                PF.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["Transparent"];
            else if (((MigMagModel)BindingContext).Process == "PMC")
            {
                if (((MigMagModel)BindingContext).Property == "mix")
                    PF.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["TorvavelBlue"];
                else
                    PF.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["Transparent"];
            }
            else
                PF.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["TorvavelBlue"];
        }
    }
}
