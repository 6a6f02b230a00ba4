// Host stand-in: desktop counterparts of the DependencyService implementations that TorroVik.Droid gives on
// Android, and of the device-specific MCUConnect library (Bluetooth: none; QR codes: typed in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.NativeBarcodeScanner;
using TorroVik.DependecyServices;
using TorroVik.Host;
using TorroVik.Utils.DendecyServices;
using TorroVik.Utils.DependecyServices;
using Torvavel.MCUConnect.Bluetooth;
using Torvavel.MCUConnect.SpeedNetSupport;
using Xamarin.Forms;

namespace TorroVik.Host
{
    /// <summary>A mail is written as a file into the data folder's Mails folder (body and the html attachment).</summary>
    public class DesktopMail : IMail
    {
        public static string LastMailPath { get; private set; }

        public bool CanSendMail() => true;

        public void Mail(string subject, string body, string contentForHtmlAttachment)
        {
            string folder = Path.Combine(PCLStorage.FileSystem.AppDataPath, "Mails");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".mail.html");
            File.WriteAllText(path, "Subject: " + subject + "\n\n" + body + "\n\n--- attachment torrovik.html ---\n" + contentForHtmlAttachment);
            LastMailPath = path;
            Console.WriteLine("[mail] " + path);
        }
    }

    public class DesktopAppVersion : IAppVersion
    {
        public string GetVersion() => typeof(App).Assembly.GetName().Version.ToString(3);

        public long GetBuild() => typeof(App).Assembly.GetName().Version.Revision;
    }

    public class DesktopBaseUrl : IBaseUrl
    {
        public string Get() => new Uri(AppContext.BaseDirectory).AbsoluteUri;
    }

    public class DesktopAnalytics : IFirebaseAnalytics
    {
        public void LogEvent(string eventName, Dictionary<string, object> parameters) =>
            Console.WriteLine("[analytics] " + eventName);
    }

    public class DesktopMachineConnectionHelper : Torvavel.MCUConnect.IMachineConnectionHelper
    {
        public bool IsMainThread() => !Device.IsInvokeRequired;

        public string DefaultBrowserName() => "the desktop browser";
    }

    /// <summary>Device name and id of this machine; the secure store is a file in the data folder.</summary>
    public class DesktopDeviceInformations : IDeviceInformations
    {
        static string StorePath => Path.Combine(PCLStorage.FileSystem.AppDataPath, "securestore.json");

        static Dictionary<string, string> Load() => File.Exists(StorePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(StorePath))
            : new Dictionary<string, string>();

        public string BundleIdentifier() => "com.torvavel.torrovik";

        public string DeviceName() => Environment.MachineName;

        public string UniqueDeviceId()
        {
            string id = LoadValueFromSecureStore("UniqueDeviceId");
            if (id == null)
                StoreValueInSecureStore("UniqueDeviceId", id = Guid.NewGuid().ToString());
            return id;
        }

        public bool StoreValueInSecureStore(string key, string value)
        {
            var store = Load();
            store[key] = value;
            File.WriteAllText(StorePath, JsonConvert.SerializeObject(store));
            return true;
        }

        public string LoadValueFromSecureStore(string key) => Load().TryGetValue(key, out var value) ? value : null;
    }

    /// <summary>This desktop has no Bluetooth: the scanner reports it unavailable and finds nothing.</summary>
    public class DesktopBTMachineScanner : BTMachineScanner
    {
        public override bool IsBluetoothAvailable => false;

        public override bool IsScanning => false;

        /// <summary>
        /// Handlers are dropped on add, so subscribers to this event are never called.
        /// </summary>
        public override event Torvavel.MCUConnect.MachineScannerEvent FoundConnectionParameterset { add { } remove { } }

        public override Task<Torvavel.MCUConnect.MachineConnectionParameterset[]> ScanAsync(CancellationToken cancellation) =>
            Task.FromResult(new Torvavel.MCUConnect.MachineConnectionParameterset[0]);

        protected override Task ProzessNewDeviceAsync(object blueToothID) => Task.CompletedTask;
    }

    /// <summary>The camera is the keyboard: the code's text comes with the `scan` command.</summary>
    public class DesktopQRCodeScanner : IQRCodeScanner
    {
        public static TaskCompletionSource<string> Pending { get; private set; }

        /// <summary>
        /// No camera is opened and useFrontCamera is ignored; the task ends only when a scan
        /// command completes Pending, and each call replaces Pending, so only the latest task can
        /// be completed that way.
        /// </summary>
        public Task<string> ScanCode(bool useFrontCamera)
        {
            Pending = new TaskCompletionSource<string>();
            Console.WriteLine("[scanner] waiting for a code: scan <text>   (scan with no text cancels)");
            return Pending.Task;
        }
    }
}

namespace Torvavel.MCUConnect
{
    /// <summary>The device-specific part of MCUConnect: registers the platform's scanner and helpers.</summary>
    public static class MCUConnect
    {
        public static void Initialize()
        {
            DependencyService.Register<BTMachineScanner, DesktopBTMachineScanner>();
            DependencyService.Register<IMachineConnectionHelper, DesktopMachineConnectionHelper>();
            DependencyService.Register<IDeviceInformations, DesktopDeviceInformations>();
        }
    }
}
