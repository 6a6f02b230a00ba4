/*
 * Loads an embedded HTML disclaimer, replaces each element marked with the translate class by the
 * localized string keyed by its id, and shows the result in DislaimerWebView. The accept and
 * decline handlers only raise the matching events. The back button is swallowed, so the page
 * cannot be dismissed that way.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;
using HtmlAgilityPack;
using System.IO;
using System.Globalization;

namespace TorroVik.Utils.CustomViews
{
	public partial class DisclaimerPage : ContentPage
	{
		public const int CurrentDisclaimerVersion = 2;

		public DisclaimerPage()
		{
			InitializeComponent();

			// The resource name is read from AppResources. The resource must exist, because a null
			// stream makes the StreamReader constructor throw.
			string resourceID = TorroVik.Utils.Resources.AppResources.disclaimer_v2_html;
			
			var assembly = typeof(DisclaimerPage).GetTypeInfo().Assembly;
			using (Stream stream = assembly.GetManifestResourceStream(resourceID))
			{
				using (var reader = new System.IO.StreamReader(stream))
				{
					string html = reader.ReadToEnd();
					var hSource = new Xamarin.Forms.HtmlWebViewSource();

					// translate
					HtmlDocument document = new HtmlDocument();
					document.LoadHtml( html );
					// contains() is a substring test, so it matches class="translate title" and
					// also any class name that merely includes "translate".
					HtmlNodeCollection transNodes = document.DocumentNode.SelectNodes( "//*[contains(@class, 'translate')]" );
					if ( transNodes != null )
					{
						foreach ( HtmlNode node in transNodes )
						{
							node.InnerHtml = TorroVik.Utils.Resources.AppResources.ResourceManager.GetString( node.Id, CultureInfo.CurrentUICulture );
						}

						hSource.Html = document.DocumentNode.OuterHtml;
					}
					else
					{
						hSource.Html = html;
					}

					DislaimerWebView.Source = hSource;
				}
			}
		}

        private void AcceptClicked(object sender, EventArgs e)
        {
            if (Accepted != null)
            {
                Accepted(this, EventArgs.Empty);
            }
        }

        private void DeclineClicked(object sender, EventArgs e)
        {
            if (Declined != null)
            {
                Declined(this, EventArgs.Empty);
            }
        }

        public event EventHandler Accepted;
        public event EventHandler Declined;

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
