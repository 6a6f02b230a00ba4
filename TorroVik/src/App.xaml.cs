/*
 * Sets up the Xamarin.Forms application. The constructor registers a process-wide certificate
 * check and builds a master-detail shell. Its detail is a navigation page rooted at MainPage,
 * which receives both optional strings. ShowMailData later walks that same chain
 * (MasterDetailPage, then TorvavelNavigationPage, then RootPage) to pass mail data to MainPage,
 * and it silently does nothing if any link is a different type. OnStart shows a modal disclaimer
 * until an accepted version of at least 1 is stored in the application properties.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using TorroVik.CustomPages;
using TorroVik.Utils.CustomViews;
using Xamarin.Forms;

namespace TorroVik
{
    public partial class App : Application
    {
        public App(string migmag = null, string wig = null)
        {
            InitializeComponent();

            // The handler is added with += to a static, so each App construction adds another
            // handler.
            ServicePointManager.ServerCertificateValidationCallback += MyRemoteCertificateValidationCallback;
            ServicePointManager.Expect100Continue = false;

            //MainPage is MasterDetailPage
            MainPage = new MasterDetailPage()
            {
                Master = new MasterPage
                {
                    Title = "Menu",
                    Icon = Device.RuntimePlatform == Device.iOS ? "hamburger.png" : null
                },
                Detail = new TorvavelNavigationPage(new MainPage(migmag, wig)),
                MasterBehavior = MasterBehavior.Popover
            };
        }

        public void ShowMailData(string mailData, string type)
        {
            MasterDetailPage mdp = MainPage as MasterDetailPage;
            if (mdp != null)
            {
                TorvavelNavigationPage torvavelNavigation = mdp.Detail as TorvavelNavigationPage;
                if (torvavelNavigation != null)
                {
                    MainPage mainPage = torvavelNavigation.RootPage as MainPage;
                    if (mainPage != null)
                    {
                        // Only "mig" and "wig" are acted on; any other type falls through with no
                        // effect.
                        if (type == "mig")
                        {
                            mainPage.ShowMailDataMigMag(mailData);
                            return;
                        }
                        if (type == "wig")
                        {
                            mainPage.ShowMailDataWig(mailData);
                        }
                    }
                }
            }
        }

        protected override void OnStart()
        {
            int disclaimerAlreadyAcceptedVersion = 0;
            string disclaimerAlreadyAcceptedVersionKey = "DisclaimerAlreadyAcceptedVersion";
            if (Application.Current.Properties.ContainsKey(disclaimerAlreadyAcceptedVersionKey))
                disclaimerAlreadyAcceptedVersion = ((int?)Application.Current.Properties[disclaimerAlreadyAcceptedVersionKey]).GetValueOrDefault(0);

            if (disclaimerAlreadyAcceptedVersion < 1)
            {
                DisclaimerPage disclaimerPage = new DisclaimerPage();
                disclaimerPage.Accepted += async (sender, e) =>
                {
                    await MainPage.Navigation.PopModalAsync();
                    // Acceptance is recorded as version 1 only after the modal has closed, which
                    // lets later starts skip the disclaimer.
                    Application.Current.Properties[disclaimerAlreadyAcceptedVersionKey] = 1;
                };
                disclaimerPage.Declined += async (sender, e) =>
                {
                    // Removing the key and saving before the kill means the next launch asks
                    // again.
                    Application.Current.Properties.Remove(disclaimerAlreadyAcceptedVersionKey);
                    await Application.Current.SavePropertiesAsync();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                };
                // The push is not awaited, so OnStart returns while the disclaimer is still on
                // screen.
                MainPage.Navigation.PushModalAsync(disclaimerPage);
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                Torvavel.MCUConnect.UI.MachineBrowser.OnResumeDroid();
            }
        }

        public bool MyRemoteCertificateValidationCallback(System.Object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // A certificate is accepted only when the SSL policy check reports no errors at all.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
