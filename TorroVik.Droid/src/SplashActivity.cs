/*
 * Acts as the launcher and deep-link entry: it shows the splash theme, picks the allowed
 * orientation by device size, and on resume starts MainActivity, forwarding a migMag or wig job
 * string taken from its own intent.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Util;
using Plugin.NativeBarcodeScanner.Android;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TorroVik.Droid
{
    [Activity(
        Theme = "@style/MyTheme.Splash",
         MainLauncher = true,
        NoHistory = true,
        Label = "TorroVik",
        Icon = "@drawable/ic_launcher",
        // 2022 new android 13
        RoundIcon = "@drawable/ic_launcher_round",
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation)]
    [global::Android.App.IntentFilter(
        new string[] { global::Android.Content.Intent.ActionView },
        Categories = new[] {
            global::Android.Content.Intent.CategoryDefault,
            global::Android.Content.Intent.CategoryBrowsable,
        },
        DataScheme = "com.torvavel.torrovik",
        DataHost = "torrovik",
        DataPath = "/",
        AutoVerify = true
    )]
    public class SplashActivity : AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        // Both OnCreate overloads request the orientation before the base call, so the splash
        // opens in the same orientation MainActivity will request.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // check orientation
            CheckOrientation();

            base.OnCreate(savedInstanceState);
        }

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            // check orientation
            CheckOrientation();

            base.OnCreate(savedInstanceState, persistentState);
        }

        // Starting MainActivity from OnResume means it is launched whenever this activity comes to
        // the front.
        protected override void OnResume()
        {
            base.OnResume();

            var intent = new Intent(global::Android.App.Application.Context, typeof(MainActivity));

            var myExtra = this.Intent.GetStringExtra("myextra");
            // The myextra value wins: when both are present only it is forwarded, as migMag;
            // wigjob is forwarded as wig only when myextra is null or empty.
            if (!string.IsNullOrEmpty(myExtra))
            {
                intent.PutExtra("migMag", myExtra);
            }
            else
            {
                //handle wig job
                var wigExtra = this.Intent.GetStringExtra("wigjob");
                if (!string.IsNullOrEmpty(wigExtra))
                {
                    intent.PutExtra("wig", wigExtra);
                }
            }

            StartActivity(intent);
        }

        // An empty override ignores the back button while the splash is shown.
        public override void OnBackPressed() { }

        private void CheckOrientation()
        {
            DisplayMetrics displayMetrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

            int widthInPixels = displayMetrics.WidthPixels;
            int heightInPixels = displayMetrics.HeightPixels;

            float density = displayMetrics.Density;

            float widthInDp = widthInPixels / density;
            float heightInDp = heightInPixels / density;

            float smallestWidth = Math.Min(widthInDp, heightInDp);

            // Same 600 dp smallest-width test as MainActivity.CheckOrientation; a device measuring
            // 800 x 1280 dp has smallest width 800 and may rotate.
            if (smallestWidth > 600) // tablet
            {
                RequestedOrientation = global::Android.Content.PM.ScreenOrientation.FullSensor;
            }
            else
            {
                RequestedOrientation = global::Android.Content.PM.ScreenOrientation.Portrait;
            }
        }
    }
}
