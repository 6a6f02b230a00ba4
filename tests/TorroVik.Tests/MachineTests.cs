using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using TorroVik.Host;
using TorroVik.Machine;
using TorroVik.Utils.JobUpload;
using TorroVik.Utils.JobUpload.Model;
using Xamarin.Forms;
using Torvavel.MCUConnect;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TorroVik.Tests
{
    public class MachineTests
    {
        /// <summary>
        /// Shared by every test and every Device call; it holds at most one running device, and
        /// asking for another kind replaces it.
        /// </summary>
        static StandInDevice device;

        /// <summary>The device stand-in of that kind on 127.0.0.1 (one at a time: they share their ports).</summary>
        internal static T Device<T>() where T : StandInDevice, new()
        {
            // True when no device has started yet or the running one is of another kind, so
            // repeated calls for the same kind reuse the running device.
            if (device is not T)
            {
                // The variable is process-wide, so it also applies to every host started after
                // this point.
                Environment.SetEnvironmentVariable("TORROVIK_BROADCAST_ADDRESS", "127.0.0.1");
                // The old device goes before the new one starts, since both would claim the same
                // ports.
                device?.Dispose();
                device = new T();
                device.Start();
            }
            // The cast holds because the field either already held a T or was just replaced by a
            // new one.
            return (T)device;
        }

        /// <summary>
        /// Each access goes through Device, so it reuses the running StandInMachine or starts one,
        /// stopping any other kind first.
        /// </summary>
        static StandInMachine Machine => Device<StandInMachine>();

        /// <summary>A device as the app stores it: one TCP connection at 127.0.0.1.</summary>
        internal static MachineConnection StoredConnection(string id) =>
            new MachineConnection(JToken.Parse("{\"Version\":0,\"Name\":\"m\",\"ID\":\"" + id
                + "\",\"Services\":[{\"Service\":1,\"Parameter\":{\"Version\":0,\"Address\":\"127.0.0.1\",\"SearchMask\":\"255.255.255.255\"}}]}"));

        /// <summary>Shows the screen again until it holds the text (discovery and requests take their time).</summary>
        internal static string WaitFor(AppHost host, string text)
        {
            // The screen is read once before the loop, so a text already present costs no wait.
            string screen = host.Run("show");
            // At most 50 retries of 200 ms, about ten seconds; if the text never appears, the last
            // screen is returned anyway and the caller's assertion reports the failure.
            for (int i = 0; i < 50 && !screen.Contains(text); i++)
            {
                Thread.Sleep(200);
                screen = host.Run("show");
            }
            return screen;
        }

        [Fact]
        public void WebInterfaceTileListsTheFoundMachineAndShowsItsPage()
        {
            var host = AppShellTests.StartFresh();
            // Reading Name starts the machine before the app opens the web interface tile.
            string name = Machine.Name;
            host.Run("tap Accept");
            host.Run("tap tapWebInterface");
            WaitFor(host, name);

            // Row 0 is the only machine found, since just one device runs at a time.
            Assert.Contains("=== MachineBrowser: " + name, host.Run("tap MachinesListView 0"));
            Assert.Contains("Serial number " + Machine.Id, HostPlatformServices.LastBrowsedText);
        }

        [Fact]
        public void AnIPAddressWithNoMachineGetsTheNotFoundMessage()
        {
            var host = AppShellTests.StartFresh();
            host.Run("tap Accept");
            host.Run("tap tapWebInterface");
            host.Run("tap Scan for devices");
            host.Run("scan http://127.0.0.9/");
            Assert.Contains("A machine with the address 127.0.0.9 could not be found.", WaitFor(host, "could not be found"));
        }

        [Theory]
        [InlineData("4,075,215", "2.3.0-19005", "JobUpload MissingJobLicence")]
        [InlineData("4,075,215", "1.7.9", "JobUpload VersionError")]
        [InlineData("9,999,999", "2.3.0-19005", "JobUpload UnknownMachine")]
        public void SendToMachineChecksFamilyImageVersionAndJobLicence(string torvavelNumber, string image, string message)
        {
            (string shippedNumber, string shippedImage) = (Machine.TorvavelNumber, Machine.ImageVersion);
            // The device is static and shared, so these changes are undone in the finally block
            // for the following tests.
            Machine.TorvavelNumber = torvavelNumber;
            Machine.ImageVersion = image;
            try
            {
                // The host starts with AppShellTests.MailedSolution passed as migMag.
                var host = AppShellTests.StartFresh(migMag: AppShellTests.MailedSolution);
                host.Run("tap Accept");
                host.Run("tap Send2machine");
                WaitFor(host, Machine.Name);
                host.Run("tap MachinesListView 0");
                // WaitFor is needed because the checks only finish after the app has queried the
                // machine.
                Assert.Contains(message, WaitFor(host, message));
            }
            finally
            {
                (Machine.TorvavelNumber, Machine.ImageVersion) = (shippedNumber, shippedImage);
            }
        }

        [Fact]
        public async Task BehindTheLicenceCheckAWrongPasswordIsRefusedAndStoredJobsAreListedAgain()
        {
            // The stored connection uses the running machine's Id so that it matches the device.
            var connection = StoredConnection(Machine.Id);

            // A wrong password has to surface as an HttpRequestException rather than as an empty
            // job list.
            await Assert.ThrowsAsync<HttpRequestException>(() => JobStorageModel.GetJobListAsync(connection, new JobStorageModel.ConnectionPar(Machine.Username, "wrong"), CancellationToken.None));

            var login = new JobStorageModel.ConnectionPar(Machine.Username, Machine.Password);
            await JobStorageModel.StoreJobsAsync(connection, login, "<userjobs><job uid=\"3\"><name>fillet</name></job></userjobs>", CancellationToken.None);
            var storage = new JobStorageModel(await JobStorageModel.GetJobListAsync(connection, login, CancellationToken.None));
            // free slots 1-2, the job in 3, free slots 4-1000
            Assert.Equal(3, storage.CurrentJobs.Count);
            Assert.Equal("fillet", Assert.IsType<JobStorageModel.Job>(storage.CurrentJobs[1]).Name);
            // Three jobs do not fit into the two free slots 1-2, so the first run of three free
            // slots starts at 4.
            Assert.Equal(4, storage.FindEmptySpaceForJobs(3));
        }

        [Fact]
        public void AFamilyWithoutMigJobTypeOneGetsNoMigJobs()
        {
            // No host is needed here: the model builds the job XML from the values passed to it.
            var model = new MigWizardUploadModel(2007, "standard", "weld1", new List<double> { 8 }, new List<int> { 100 });
            var family = new MachineJobtypes.MachineFamily { MigJobType1 = false };
            Entry[] names = { new Entry { Text = "fillet" } };
            Switch[] chosen = { new Switch { IsToggled = true } };

            // With MigJobType1 false, no job element is written, even though the one switch is
            // toggled.
            Assert.DoesNotContain("<job", model.GetJobXml(family, names, "A-", new int?[] { 5 }, chosen));
            family.MigJobType1 = true;
            // With the flag set, the slot from the int array (5) becomes the uid and the prefix
            // "A-" is put before the entered name.
            Assert.Contains("<job uid=\"5\"><name>A-fillet</name>", model.GetJobXml(family, names, "A-", new int?[] { 5 }, chosen));
        }
    }
}
