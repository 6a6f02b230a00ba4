using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace TorroVik.Tests
{
    public class WigWizardTests
    {
        static readonly string[] WizardToResult =
        {
            "tap Accept", "tap tapWigWizard", "tap MW230i", "tap Stahl", "tap Kehlnaht", "set DickePicker 3",
            "tap Next3_detail", "tap 2.4 MM", "tap I1 Ar", "tap 2.4 MM",
        };

        // the result grid shows each value above its label
        static double Current(string screen) =>
            double.Parse(Regex.Match(screen, @"([\d.]+)\s+Strom\b").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void WizardRunsFromMaterialToParametersThatFollowTheSpeedAndMailsThem()
        {
            var host = AppShellTests.StartFresh();
            string screen = "";
            foreach (var command in WizardToResult)
                screen = host.Run(command);
            Assert.Contains("[range SliderSpeed]", screen);
            double before = Current(screen);

            screen = host.Run("set SliderSpeed 6..12");
            Assert.True(Current(screen) > before);

            host.Run("tap SendMail");
            Assert.True(File.Exists(Host.DesktopMail.LastMailPath));
        }
    }
}
