/*
 * Loads an HTML page embedded in the assembly and fills every element whose class contains
 * "translate" with the localized resource string keyed by that element's id. It then shows the
 * result in the page's web view. The two click handlers raise the Metrisch or Imperial event. The
 * back button is swallowed, so the page cannot be left that way.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;
using System.IO;
using TorroVik.Utils.Extensions;
using TorroVik.Utils.Resources;

namespace TorroVik.Utils.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AskUnitSystemPage : ContentPage
    {
		public event EventHandler Metrisch;
		public event EventHandler Imperial;
		public AskUnitSystemPage()
        {
            InitializeComponent();

			string filename = AppResources.askUnitSystem_html;
            using (Stream stream = typeof(AskUnitSystemPage).GetTypeInfo().Assembly.GetManifestResourceStream(filename))
			using (var reader = new StreamReader(stream))
			{
				var html = reader.ReadToEnd();
				var source = new HtmlWebViewSource();

				var htmlDoc = new HtmlAgilityPack.HtmlDocument();
                htmlDoc.LoadHtml(html);
                // The XPath contains() is a substring test, so a class such as "translated" also
                // matches.
                var translateNodes = htmlDoc.DocumentNode.SelectNodes("//*[contains(@class, 'translate')]");
                // SelectNodes returns null, not an empty collection, when nothing matches, so the
                // unmodified HTML is used instead.
                if (translateNodes != null)
                {
					foreach(var t in translateNodes)
					{
						t.InnerHtml = AppResources.ResourceManager.GetString(t.Id, System.Globalization.CultureInfo.CurrentUICulture);
					}
                    source.Html = htmlDoc.DocumentNode.OuterHtml;
                }
				else
				{
                    source.Html = html;
                }

                AskUnitSystemWebView.Source = source;
			}
        }

		private void MetrischClicked(object sender, EventArgs e)
		{
			Metrisch?.Invoke(this, EventArgs.Empty);
		}

		private void ImperialClicked(object sender, EventArgs e)
		{
			Imperial?.Invoke(this, EventArgs.Empty);
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the back press as handled.
			return true;
		}
	}
}
