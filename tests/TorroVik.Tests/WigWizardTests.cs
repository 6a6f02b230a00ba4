/*
 * Runs the TIG wizard through the app host to its result page and checks that a higher speed range
 * raises the current. The mailed job is then written into WigFolder as a stored solution, which
 * makes saving offer the offline path, and the newly saved tig1 must open the wizard page again.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace TorroVik.Tests
{
    public class WigWizardTests
    {
        /// <summary>
        /// The taps and settings from accepting the terms down to the result grid.
        /// </summary>
        static readonly string[] WizardToResult =
        {
            "tap Accept", "tap tapWigWizard", "tap MW230i", "tap Stahl", "tap Kehlnaht", "set DickePicker 3",
            "tap Next3_detail", "tap 2.4 MM", "tap I1 Ar", "tap 2.4 MM",
        };

        // the result grid shows each value above its label
        static double Current(string screen) =>
            double.Parse(Regex.Match(screen, @"([\d.]+)\s+Strom\b").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void WizardRunsFromMaterialToParametersThatFollowTheSpeedMailsSavesAndOpensThem()
        {
            var host = AppShellTests.StartFresh();
            string screen = "";
            foreach (var command in WizardToResult)
                screen = host.Run(command);
            Assert.Contains("[range SliderSpeed]", screen);
            double before = Current(screen);

            // Raising the speed range must raise the current read from the grid.
            screen = host.Run("set SliderSpeed 6..12");
            Assert.True(Current(screen) > before);

            host.Run("tap SendMail");
            string mail = File.ReadAllText(Host.DesktopMail.LastMailPath);
            // The job sits in the mail's wigjob parameter up to a quote, semicolon or hash and is
            // URL-escaped, so it is cut out and then unescaped.
            string job = Uri.UnescapeDataString(Regex.Match(mail, "wigjob=([^\";#]*)").Groups[1].Value);
            Assert.Contains("\"SqName\":\"MW 230i\"", job);

            // the mailed job, stored as a solution, offers the offline path: save and open again
            string folder = Path.Combine(Environment.GetEnvironmentVariable("TORROVIK_DATA"), "WigFolder");
            Directory.CreateDirectory(folder);
            // The StorageName is filled in so the written file lists as a stored solution named
            // "mailed".
            File.WriteAllText(Path.Combine(folder, "mailed"), job.Replace("\"StorageName\":null", "\"StorageName\":\"mailed\""));
            Assert.Contains("[button CancelButton] WorkOffline", host.Run("tap Save"));
            host.Run("tap WorkOffline");
            host.Run("set InputEntry tig1");
            host.Run("tap Öffnen");
            string list = host.Run("tap WorkOffline");
            // Two items: the written "mailed" solution plus tig1.
            Assert.Contains("2 items", list);
            var row = Regex.Match(list, @"#(\d+) [^\n]*tig1").Groups[1].Value;
            Assert.Contains("=== WigWizardPage", host.Run("tap SolutionListView " + row));
        }
    }
}
