// Host stand-in: starts the app as TorroVik.Droid's SplashActivity and MainActivity do on Android, minus Android's own part.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Plugin.NativeBarcodeScanner;
using TorroVik.DependecyServices;
using TorroVik.Droid.ImportOldSolution.MailObject;
using TorroVik.Droid.ImportOldSolution.Model;
using TorroVik.MigMagWizard.Helper;
using TorroVik.Utils.DendecyServices;
using TorroVik.Utils.DependecyServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorroVik.Host
{
    public class AppHost
    {
        static UiThread ui;
        static AppHost current;

        public TextScreen Screen { get; private set; }

        public App App { get; private set; }

        /// <summary>Starts the app; migMag and wig are the solutions that SplashActivity hands on from its intent extras.</summary>
        public static AppHost Start(string migMag = null, string wig = null)
        {
            if (ui == null)
            {
                ui = new UiThread();
                Device.PlatformServices = new HostPlatformServices(ui);
                // The idiom is fixed to Phone, and HostPlatformServices fixes RuntimePlatform to
                // Android, whatever the desktop's screen.
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
                DependencyService.Register<IDeserializer, HostPropertiesStore>();
                DependencyService.Register<IMail, DesktopMail>();
                DependencyService.Register<IAppVersion, DesktopAppVersion>();
                DependencyService.Register<IBaseUrl, DesktopBaseUrl>();
                DependencyService.Register<IFirebaseAnalytics, DesktopAnalytics>();
                Torvavel.MCUConnect.MCUConnect.Initialize();
                DependencyService.Register<IQRCodeScanner, DesktopQRCodeScanner>();
            }
            var host = new AppHost();
            ui.Invoke(() =>
            {
                current?.Screen.Leave();
                while (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                current = host;
                host.Screen = new TextScreen();
                host.App = new App(migMag, wig);
                host.App.SendStart();
                ImportOldSolutions();
            });
            // A phone's renderer raises Appearing and Disappearing by itself; here nothing does,
            // so start and each command wait for the UI thread to go quiet and then call
            // SyncAppearing until the top page stops changing.
            host.Settle();
            return host;
        }

        /// <summary>MainActivity's one-time conversion of old saved MIG/MAG solutions (migmagStorage_* files).</summary>
        static void ImportOldSolutions()
        {
            var properties = Application.Current.Properties;
            if (!properties.ContainsKey("SettingsOldSolutionsImportVersionV1"))
                properties["SettingsOldSolutionsImportVersionV1"] = "true";
            if (properties["SettingsOldSolutionsImportVersionV1"] as string == "true")
            {
                foreach (var path in Directory.GetFiles(PCLStorage.FileSystem.AppDataPath, "migmagStorage_*"))
                {
                    var mmmOld = JsonConvert.DeserializeObject<MigMagModelOld>(File.ReadAllText(path));
                    var ma = new MailObject(mmmOld, "mag");
                    StoreSolution.SaveMailSerialized(JsonConvert.SerializeObject(ma), mmmOld.speicherName.Replace("migmagStorage_", ""));
                }
                properties["SettingsOldSolutionsImportVersionV1"] = false;
            }
        }

        /// <summary>Runs one typed command, waits until the app is idle, and returns the screen (with an error line first).</summary>
        public string Run(string command)
        {
            string error = null, text = null;
            ui.Invoke(() => error = Screen.Execute(command));
            Settle();
            ui.Invoke(() => text = Screen.Render());
            return (error == null ? "" : "! " + error + "\n") + text;
        }

        void Settle()
        {
            bool changed = true;
            while (changed)
            {
                ui.WaitIdle();
                ui.Invoke(() => changed = Screen.SyncAppearing());
            }
        }

        /// <summary>Sends the app to sleep, as leaving it does on a phone: its properties are saved.</summary>
        public void Stop()
        {
            ui.Invoke(() => App.SendSleep());
            ui.WaitIdle();
            ui.Invoke(() => App.SavePropertiesAsync().Wait());
        }
    }
}
