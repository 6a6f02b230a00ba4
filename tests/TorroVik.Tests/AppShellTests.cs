using System;
using System.IO;
using TorroVik.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorroVik.Tests
{
    public class AppShellTests
    {
        /// <summary>Starts the app in the host stand-in on an empty data folder of its own.</summary>
        internal static AppHost StartFresh(string migMag = null, string wig = null)
        {
            // A GUID-named folder that is not created here: the storage's AppDataPath creates it
            // on first use, so each test starts with no accepted disclaimer and no saved settings.
            string data = Path.Combine(Path.GetTempPath(), "torrovik-test-" + Guid.NewGuid().ToString("N"));
            // This must be set before Start so that the app's storage resolves to this folder. Any
            // test running alongside would overwrite it.
            Environment.SetEnvironmentVariable("TORROVIK_DATA", data);
            return AppHost.Start(migMag, wig);
        }

        [Fact]
        public void DisclaimerIsAskedOnceThenMainPageShowsItsTiles()
        {
            var host = StartFresh();
            Assert.Contains("=== DisclaimerPage", host.Run("show"));

            string main = host.Run("tap Accept");
            Assert.Contains("=== MainPage", main);
            Assert.Contains("[tap tapMigMagWizard]", main);
            Assert.Contains("[tap tapWigWizard]", main);
            Assert.Contains("[tap tapWebInterface]", main);
            host.Stop();

            // TORROVIK_DATA still names the first run's folder, so the accepted disclaimer is
            // found again and the restart skips straight to MainPage.
            var again = AppHost.Start();
            Assert.Contains("=== MainPage", again.Run("show"));
        }
    
        [Fact]
        public void ASettingIsKeptAcrossARestart()
        {
            var host = StartFresh();
            host.Run("tap Accept");
            host.Run("menu");
            Assert.Contains("=== SettingsPage", host.Run("tap Einstellungen"));
            host.Run("set PickerNorm AWS");
            host.Stop();

            // The restart reads the same data folder, so the picker must show AWS without being
            // set again.
            var again = AppHost.Start();
            again.Run("menu");
            Assert.Contains("[picker PickerNorm] = AWS", again.Run("tap Einstellungen"));
        }

        /// <summary>
        /// A mailed solution with curve id 2007 and seam type k. The test below changes single
        /// fields of it with string Replace to reach the error paths.
        /// </summary>
        internal const string MailedSolution = "{\"wizardtype\":\"mag\",\"curveid\":\"2007\",\"workingposition\":\"PB\",\"powersource\":{\"id\":\"1\",\"name\":\"TPS 320i\"},"
                + "\"metal\":{\"id\":\"fe\",\"scanned\":false,\"tmin\":1,\"tmax\":60},\"wire\":{\"id\":\"G 3Si1\",\"scanned\":false},"
                + "\"gas\":{\"id\":\"M21 ArC-18\",\"scanned\":false},\"seam\":{\"seamtype\":\"k\",\"parameter\":{\"t\":6.0,\"a\":4.0,\"b\":0.0,\"alpha\":90.0,\"h\":1.0,\"c\":0.0,\"w\":1.0,\"s\":0.0}},"
                + "\"weldingparams\":[{\"vd\":8.0,\"tp\":25,\"crosssection\":100}]}";

        [Fact]
        public void AStartWithAMailedSolutionOpensTheWizardOnIt()
        {
            var host = StartFresh(migMag: MailedSolution);
            string screen = host.Run("tap Accept");
            Assert.Contains("=== WizardPage", screen);
            Assert.Contains("[range SliderVd] 2..8", screen);
            host.Stop();

            // The power source keeps its name but gets an empty id; the subtitle is still expected
            // to show TPS 270i.
            var tps270i = StartFresh(migMag: MailedSolution.Replace("{\"id\":\"1\",\"name\":\"TPS 320i\"}", "{\"id\":\"\",\"name\":\"TPS 270i\"}"));
            Assert.Contains("SubtitelSolution TPS 270i", tps270i.Run("tap Accept"));
            tps270i.Stop();

            // "2007" occurs only as the curve id in the solution string, so this Replace changes
            // nothing else.
            var unknownLine = StartFresh(migMag: MailedSolution.Replace("2007", "9999"));
            Assert.Contains("IdsWrongFormat", unknownLine.Run("show"));
            unknownLine.Stop();

            var unknownSeam = StartFresh(migMag: MailedSolution.Replace("\"seamtype\":\"k\"", "\"seamtype\":\"zz\""));
            Assert.Contains("IdsWrongFormat", unknownSeam.Run("show"));
            unknownSeam.Stop();
        }
    }
}
