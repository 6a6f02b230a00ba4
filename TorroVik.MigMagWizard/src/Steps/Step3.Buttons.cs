/*
 * Shows and styles the material-category buttons of this wizard step from the bound MigMagModel.
 * The base material picks which buttons appear and with which resource style. Reference wires on
 * the model's QR material then override that layout. BindingContext must already be a MigMagModel,
 * or the casts throw.
 */
using System.Collections.Generic;
using static Torvavel.Synergiclines.Synergiclines;
using TorroVik.MigMagWizard.Model;
using Xamarin.Auth;
using Xamarin.Forms;

namespace TorroVik.MigMagWizard.Steps
{
    public partial class Step3 : ContentView
    {
        private void setupButtons()
        {
            // Both styles come from the application resource dictionary, so a missing key throws
            // instead of leaving the buttons unstyled.
            Style armedStyle = (Style)Application.Current.Resources["Button_Menu"];
            Style stressedStyle = (Style)Application.Current.Resources["Button_Menu_Bright"];
            Utils.Enums.Enum_Grundmaterial basematerial = ((MigMagModel)BindingContext).Basematerial;
            // An enum value with no case below leaves every button as it was. B_Empfehlungen is
            // set only by the reference-wire block further down.
            switch (basematerial)
            {
                case Utils.Enums.Enum_Grundmaterial.Alu:
                    B_Stahl.IsVisible = false;
                    B_Cu.IsVisible = false;
                    B_Al.Style = armedStyle;
                    B_Al.IsVisible = true;
                    B_CrNi.IsVisible = false;
                    B_Ni.IsVisible = false;
                    B_Verschleißschutz.IsVisible = false;
                    break;
                // Stahl and Niedriglegiert share one layout: Stahl and Cu get the armed style,
                // CrNi, Ni and Verschleißschutz get the stressed style, and Al is hidden.
                case Utils.Enums.Enum_Grundmaterial.Stahl:
                case Utils.Enums.Enum_Grundmaterial.Niedriglegiert:
                    B_Stahl.Style = armedStyle;
                    B_Stahl.IsVisible = true;
                    B_Cu.Style = armedStyle;
                    B_Cu.IsVisible = true;
                    B_Al.IsVisible = false;
                    B_CrNi.Style = stressedStyle;
                    B_CrNi.IsVisible = true;
                    B_Ni.Style = stressedStyle;
                    B_Ni.IsVisible = true;
                    B_Verschleißschutz.Style = stressedStyle;
                    B_Verschleißschutz.IsVisible = true;
                    break;
                case Utils.Enums.Enum_Grundmaterial.CrNi:
                    B_Stahl.IsVisible = false;
                    B_Cu.IsVisible = false;
                    B_Al.IsVisible = false;
                    B_CrNi.Style = armedStyle;
                    B_CrNi.IsVisible = true;
                    B_Ni.Style = stressedStyle;
                    B_Ni.IsVisible = true;
                    B_Verschleißschutz.Style = stressedStyle;
                    B_Verschleißschutz.IsVisible = true;
                    break;
                // With no base material chosen, all six category buttons are shown with the armed
                // style.
                case Utils.Enums.Enum_Grundmaterial.None:
                    B_Stahl.Style = armedStyle;
                    B_Stahl.IsVisible = true;
                    B_Cu.Style = armedStyle;
                    B_Cu.IsVisible = true;
                    B_Al.Style = armedStyle;
                    B_Al.IsVisible = true;
                    B_CrNi.Style = armedStyle;
                    B_CrNi.IsVisible = true;
                    B_Ni.Style = armedStyle;
                    B_Ni.IsVisible = true;
                    B_Verschleißschutz.Style = armedStyle;
                    B_Verschleißschutz.IsVisible = true;
                    break;
            }

            // QrMaterial itself must be non-null here, while reference_wire may be null and is
            // checked.
            referenceWires = ((MigMagModel)BindingContext).QrMaterial.reference_wire;
            if (referenceWires != null)
            {

                // A non-empty list replaces the switch result. B_Empfehlungen becomes the only
                // armed button, and all six categories show stressed. With Alu as base material
                // and one reference wire, B_Stahl becomes visible again.
                if (referenceWires.Count > 0)
                {
                    B_Empfehlungen.Style = armedStyle; B_Empfehlungen.IsVisible = true;
                    B_Stahl.Style = stressedStyle; B_Stahl.IsVisible = true;
                    B_Cu.Style = stressedStyle; B_Cu.IsVisible = true;
                    B_Al.Style = stressedStyle; B_Al.IsVisible = true;
                    B_CrNi.Style = stressedStyle; B_CrNi.IsVisible = true;
                    B_Ni.Style = stressedStyle; B_Ni.IsVisible = true;
                    B_Verschleißschutz.Style = stressedStyle; B_Verschleißschutz.IsVisible = true;
                }
                else
                {
                    // An empty list keeps the layout chosen by the switch and only hides the
                    // recommendations button.
                    B_Empfehlungen.IsVisible = false;
                }
            }
            else
            {
                B_Empfehlungen.IsVisible = false;
            }
        }

        /// <summary>
        /// Assigns the field first so the parameterless StartView works with the new list.
        /// </summary>
        internal void StartView(List<Synergicline> slines)
        {
            synergicLines = slines;
            StartView();
        }
    }
}
