/*
 * Runs the MIG/MAG wizard through the app host, from the machine's synergic line down to the
 * result sliders. It then checks that the result is mailed, saved offline without sign-in, or
 * saved in the project manager after login. A new host start must open that solution again with
 * the same result. Further tests call Calculations directly to check seam areas and how wire feed,
 * welding speed, deposition and heat input agree with each other. The mail and offline-folder
 * checks read files written by the host, and the offline test polls because the seeded solution
 * appears on disk only after some delay.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using TorroVik.MigMagWizard.Helper;
using Xunit;

namespace TorroVik.Tests
{
    public class MigMagWizardTests
    {
        /// <summary>
        /// The taps from accepting the terms down to the result page; a test that has already
        /// tapped Accept skips the first entry.
        /// </summary>
        static readonly string[] WizardToResult =
        {
            "tap Accept", "tap tapMigMagWizard", "tap B_320i", "tap Stahl", "tap tapKehlnaht", "set EntryMaterial 6",
            "tap Next2_detail", "tap B_Stahl", "tap Massivdraht", "tap G 3Si1", "tap 1,2 MM", "tap M21 ArC-18",
            "tap Standard", "tap universal", "tap tapPB", "tap Next6",
        };

        /// <summary>
        /// Only the digits right after "Strom" are read, so any fraction is dropped; if no match is
        /// found the group is empty and Parse throws.
        /// </summary>
        static double Current(string screen) =>
            double.Parse(Regex.Match(screen, @"Strom\s+(\d+)").Groups[1].Value);

        [Fact]
        public void WizardRunsFromSynergicLineToParametersThatFollowTheWireFeedAndMailsThem()
        {
            var host = AppShellTests.StartFresh();
            string screen = "";
            foreach (var command in WizardToResult)
                screen = host.Run(command);
            Assert.Contains("[range SliderVd]", screen);
            double before = Current(screen);

            // The slider is set as a range, and a higher wire feed range must raise the current
            // shown.
            screen = host.Run("set SliderVd 2..9");
            Assert.True(Current(screen) > before);

            host.Run("tap SendMail");
            // The mail file holds URL-escaped text, so it is unescaped before searching for the
            // JSON fields.
            string mail = Uri.UnescapeDataString(File.ReadAllText(Host.DesktopMail.LastMailPath));
            Assert.Contains("\"curveid\":\"2007\"", mail);
            Assert.Contains("\"id\":\"G 3Si1\"", mail);
        }

        [Fact]
        public void WithoutSignInASolutionIsSavedOfflineAndOpenedAgain()
        {
            var host = AppShellTests.StartFresh();
            host.Run("tap Accept");
            // a solution already stored (as the old-solution import stores it) offers the offline path
            StoreSolution.SaveMailSerialized(AppShellTests.MailedSolution, "seed");
            string folder = Path.Combine(Environment.GetEnvironmentVariable("TORROVIK_DATA"), "MigMagFolder");
            // Waits up to 100 times 100 ms for the seeded file to appear on disk.
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(folder, "seed")); i++)
                System.Threading.Thread.Sleep(100);
            // Accept was already tapped above, so the sequence starts at its second entry.
            foreach (var command in WizardToResult[1..])
                host.Run(command);

            // Without sign-in, the save dialog offers WorkOffline as its cancel button.
            Assert.Contains("[button CancelButton] WorkOffline", host.Run("tap Save"));
            host.Run("tap WorkOffline");
            host.Run("set InputEntry weld1");
            host.Run("tap Öffnen");
            string list = host.Run("tap WorkOffline");
            Assert.Contains("=== OpenSolutionPage", list);
            // Two items: the seeded solution plus weld1.
            Assert.Contains("2 items", list);
            Assert.Contains("weld1", list);
            // The row index is read from the list text, because the order of the two entries is
            // not fixed here.
            var row = Regex.Match(list, @"#(\d+) [^\n]*weld1").Groups[1].Value;
            Assert.Contains("=== WizardPage", host.Run("tap SolutionListView " + row));
        }

        [Fact]
        public void SignedInASolutionIsSavedInTheProjectManagerAndOpenedFromTheStartPage()
        {
            var host = AppShellTests.StartFresh();
            string screen = "";
            foreach (var command in WizardToResult)
                screen = host.Run(command);
            // The whole slider line is kept so the reopened solution can be compared against it.
            string result = Regex.Match(screen, @"\[range SliderVd\][^\n]*").Value;
            Assert.Contains("[button SaveButton] Login", host.Run("tap Save"));
            host.Run("tap Login");
            Assert.Contains("=== WizardPage", host.Run("set InputEntry online1"));
            // The host is stopped so that the next start reads the saved solution back from
            // storage.
            host.Stop();

            // a new start asks to log in again; the start page's list holds the wizard's solution
            var again = Host.AppHost.Start();
            again.Run("tap tapMigMagWizard");
            again.Run("tap Öffnen");
            // Tapping Login shows the start page's list, whose first row is the solution saved
            // above.
            Assert.Contains("#0 online1", again.Run("tap Login"));
            screen = again.Run("tap list 0");
            Assert.Contains("=== WizardPage", screen);
            Assert.Contains(result, screen);
        }

        [Fact]
        public void SeamAreasFollowTheirGeometry()
        {
            // fillet, 90 degrees, throat 4, no reinforcement or gap: a square of 4 halves the rhombus -> a*a
            Assert.Equal(16, Calculations.calcNahtflächeKehlnaht(4, 0, 0, 90), 6);
            // V seam closed to 0 degrees is a gap filled through the sheet, plus the root's rounding
            Assert.Equal(6 * 2 + 2 * 2 * 0.375, Calculations.calcNahtflächeVnaht(6, 2, 0, 0, 0), 6);
            // HV seam at 0 degrees likewise
            Assert.Equal(6 * 2 + 2 * 2 * 0.375, Calculations.calcNahtflächeHVnaht(6, 2, 0, 0, 0), 6);
            // I seam without gap or reinforcement keeps its fixed root allowance
            Assert.Equal(4, Calculations.calcNahtflächeInaht(5, 0, 0, 8), 6);
            // overlap: half of the width times the sheet
            Assert.Equal(8 * 4 / 2.0, Calculations.calcNahtflächeÜberlappnaht(4, 0, 0, 8), 6);
            // A front-flank seam with no gap or reinforcement has no area.
            Assert.Equal(0, Calculations.calcNahtflächeStirnflankennaht(5, 0, 0), 6);
            // Overlay welding: the area is thickness times width, 3 by 10.
            Assert.Equal(3 * 10, Calculations.calcNahtflächeAuftragung(3, 0, 10), 6);
        }

        [Fact]
        public void WireFeedWeldingSpeedDepositionAndHeatInputAgree()
        {
            double vd = Calculations.calcDrahtvorschub(20, 30, 1.2);
            // Feeding the computed wire feed back in must return the same speed of 30, checked to
            // whole numbers.
            Assert.Equal(30, Calculations.calcSchweißgeschw(20, vd, 1.2), 0);

            double steel = Calculations.calcAbschmelzleistung(8, 1.2, "steel", "Massivdraht");
            double aluminium = Calculations.calcAbschmelzleistung(8, 1.2, "al", "Massivdraht");
            double coredSteel = Calculations.calcAbschmelzleistung(8, 1.2, "steel", "Fuelldraht");
            // Only the material changes between these calls, so the ratio must equal 7.86 / 2.7.
            Assert.Equal(7.86 / 2.7, steel / aluminium, 6);
            Assert.True(coredSteel < steel);
            // With null material and wire type, the result equals steel solid wire.
            Assert.Equal(steel, Calculations.calcAbschmelzleistung(8, 1.2, null, null), 6);

            // The heat input for 200, 25, 40 and 80 is expected to be exactly 6.0.
            Assert.Equal(6.0, Calculations.calcStreckenenergie(200, 25, 40, 80), 6);
        }
    }
}
