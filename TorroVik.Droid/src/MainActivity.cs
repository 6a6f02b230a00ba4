/*
 * Boots the Android side of the app: it registers platform services, picks the allowed orientation
 * by device size, starts Xamarin.Forms and loads App with job strings handed over in the launch
 * intent. While the import flag says "true", it converts older MIG/MAG save files from internal
 * storage into the mail-object format. It also creates the notification channel that
 * MyFirebaseMessagingService posts to.
 */
using System;
using System.IO;
using Android;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Torvavel.MCUConnect;
using Java.Util.Concurrent;
using Plugin.NativeBarcodeScanner.Android;
using Xamarin.Auth.Presenters.XamarinAndroid;
using TorroVik.Utils;
using AndroidX.Core.App;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PackageManager = global::Android.Content.PM.PackageManager;
using Android.Gms.Common;
using TorroVik.Droid.DSImplementations;
using Android.Content.PM;
using Application = Android.App.Application;
using Newtonsoft.Json;
using TorroVik.MigMagWizard.Helper;
using TorroVik.Droid.ImportOldSolution.Model;
using TorroVik.Droid.ImportOldSolution.MailObject;
using FFImageLoading.Forms.Platform;
using OxyPlot.Xamarin.Forms.Platform.Android;
using TorroVik.Droid.DS_WeldingDatabase;
using TorroVik.Generator;
using TorroVik.Droid.DSImplementations.dsAnalytics.AnalyticsClasses;
using System.Linq;

namespace TorroVik.Droid
{
    /// <summary>
    /// Handling ScreenSize and Orientation changes here keeps the activity from being recreated on
    /// rotation, so OnCreate and the file import below do not rerun.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Analytics and Crashlytics
            FirebaseAnalyticsImplementation.Init(this);

            //Make it permanent
            MCUConnect.Initialize();
            
            //Make it permanent
            Xamarin.Forms.DependencyService.Register<QRCodeScanner>();
            QRCodeScanner.Initialize(Application);

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            CheckOrientation();

            //fix for https://github.com/xamarin/Xamarin.Forms/issues/13805
            StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
            // A builder with no detections set yields an empty VM policy, replacing any stricter
            // policy in force.
            StrictMode.SetVmPolicy(builder.Build());

            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);
            // Essentials and Forms need the activity set up by base.OnCreate and must be ready
            // before LoadApplication builds App.
            Xamarin.Forms.Forms.Init(this, bundle);
            
            // Email sender
            MailImplementation.Init(this);

            //Google Auth
            AuthenticationConfiguration.Init(this, bundle);

            CachedImageRenderer.Init(true);
            PlotViewRenderer.Init();

            global::Rg.Plugins.Popup.Popup.Init(this);

            var migMagData = this.Intent.GetStringExtra("migMag");
            var wig = this.Intent.GetStringExtra("wig");
            // Either extra is null when the launching intent did not carry it; App receives both
            // as they are.
            LoadApplication(new App(migMagData, wig));

            // add old file import checker
            if (!Xamarin.Forms.Application.Current.Properties.ContainsKey("SettingsOldSolutionsImportVersionV1"))
            {
                // Seeding the flag as the string "true" marks a first start, so the import below
                // runs.
                Xamarin.Forms.Application.Current.Properties["SettingsOldSolutionsImportVersionV1"] = "true"; // true
            }

            // converting old saved mig mag solutions
            if (Xamarin.Forms.Application.Current.Properties["SettingsOldSolutionsImportVersionV1"] as string == "true")
            {
                foreach (var filename in FileList())
                {
                    // FileList returns bare names in the app's internal files directory; only
                    // names with the migmagStorage_ prefix are treated as older MIG/MAG saves.
                    if (filename.StartsWith("migmagStorage_"))
                    {
                        //Getting the physical path of a file
                        var path = Path.Combine(GetFileStreamPath(filename)?.ToString() ?? "");

                        // open file
                        using (var sr = new StreamReader(path))
                        {
                            // read content
                            var content = sr.ReadToEnd();

                            // migmag old file
                            var mmmOld = JsonConvert.DeserializeObject<MigMagModelOld>(content);

                            // conversion
                            var ma = new MailObject(mmmOld, "mag");

                            // adding it to store
                            StoreSolution.SaveMailSerialized(JsonConvert.SerializeObject(ma), mmmOld.speicherName.Replace("migmagStorage_", ""));
                        }
                    }
                }
                Xamarin.Forms.Application.Current.Properties["SettingsOldSolutionsImportVersionV1"] = false;
            }

            int isGooglePlayServicesAvailable = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            // The channel is created only when Google Play services report success, since Firebase
            // messaging depends on them.
            if (isGooglePlayServicesAvailable == ConnectionResult.Success)
            {
                //Im Falle von API-Level 26 und höher ist ein Anlegen eines Notification-Kanals nötig
                if ((int)Build.VERSION.SdkInt >= 26)
                {
                    // The ID must match MyFirebaseMessagingService.CHANNEL_ID, which its
                    // notifications are built with; creating an existing channel again on later
                    // starts changes nothing.
                    var channel = new NotificationChannel(MyFirebaseMessagingService.CHANNEL_ID, "FCM Notifications", NotificationImportance.Default);
                    var manager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
                    manager.CreateNotificationChannel(channel);
                }
            }
        }

        private void CheckOrientation()
        {
            DisplayMetrics displayMetrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

            int widthInPixels = displayMetrics.WidthPixels;
            int heightInPixels = displayMetrics.HeightPixels;

            float density = displayMetrics.Density;

            float widthInDp = widthInPixels / density;
            float heightInDp = heightInPixels / density;

            // A phone of 1080 x 2340 px at density 2.75 measures about 393 x 851 dp; its smaller
            // side, 393, is not above 600, so it is locked to portrait, while larger devices may
            // rotate freely.
            float smallestWidth = Math.Min(widthInDp, heightInDp);

            if (smallestWidth > 600) // tablet
            {
                RequestedOrientation = global::Android.Content.PM.ScreenOrientation.FullSensor;
            }
            else
            {
                RequestedOrientation = global::Android.Content.PM.ScreenOrientation.Portrait;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding results to Xamarin.Essentials lets its pending permission requests
            // complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
