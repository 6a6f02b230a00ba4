/*
 * Shows a localized embedded HTML resource in the Browser web view, with an OK button that raises
 * Ok and a flag that decides the hardware back button. Every element whose class contains
 * translate gets the AppResources string keyed by its id; with no such element the text is shown
 * unchanged.
 */
using System;
using System.IO;
using System.Reflection;
using TorroVik.Utils.Resources;
using HtmlAgilityPack;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.CustomViews.HTML
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HTML_PageWithOkButton : ContentPage
    {
        public event EventHandler Ok;
        public bool IsAndroidBackEnabled;

        public HTML_PageWithOkButton (string fileName, bool isAndroidBackEnabled)
        {
            InitializeComponent ();
            Title = TorroVik.Utils.Resources.AppResources.Information;
            IsAndroidBackEnabled = isAndroidBackEnabled;

            // The resource is looked up in the assembly that contains DisclaimerPage, so fileName
            // must name a resource embedded there.
            var assembly = typeof(DisclaimerPage).GetTypeInfo().Assembly;
            using (var stream = assembly.GetManifestResourceStream(fileName))
            using (var reader = new StreamReader(stream)) {
                var content = reader.ReadToEnd ();
                var htmlSource = new HtmlWebViewSource ();
                var doc = new HtmlDocument();
                doc.LoadHtml(content);
                // contains() is a substring test, so a class such as translated also matches;
                // SelectNodes returns null rather than an empty list when nothing matches, hence
                // the check.
                var nodes = doc.DocumentNode.SelectNodes("//*[contains(@class, 'translate')]");
                if (nodes != null)
                {
                    foreach (var node in nodes)
                    {
                        node.InnerHtml = AppResources.ResourceManager.GetString(node.Id, System.Globalization.CultureInfo.CurrentUICulture);
                    }
                    htmlSource.Html = doc.DocumentNode.OuterHtml;
                }
                else
                    htmlSource.Html = content;
                Browser.Source = htmlSource;
			}
        }

        void OKClicked (object sender, EventArgs e) {
            Ok?.Invoke(this, EventArgs.Empty);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so a true flag keeps the page open, while
            // false lets the default back navigation proceed.
            return IsAndroidBackEnabled;
        }

    }
}
