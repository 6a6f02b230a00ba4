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
            string data = Path.Combine(Path.GetTempPath(), "torrovik-test-" + Guid.NewGuid().ToString("N"));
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

            var again = AppHost.Start();
            Assert.Contains("=== MainPage", again.Run("show"));
        }
    }
}
