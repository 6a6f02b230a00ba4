/*
 * Shows an embedded HTML resource in the Browser view after replacing translate-class elements
 * with localized strings. Mail, phone and web links are handed to the system instead of being
 * followed inside the page. The html argument is a manifest resource name, looked up in
 * resourceAssembly or, if that is null, in this type's assembly.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;
using System.Reflection;

using HtmlAgilityPack;

using TorroVik.Utils.CustomViews.HTML;
using TorroVik.Utils.DendecyServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace TorroVik.Utils.CustomViews
{
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class HTML_Page : ContentPage
	{
		HtmlWebViewSource htmlSource;

		public HTML_Page( string title, string html, Assembly resourceAssembly = null)
		{
			InitializeComponent();

			Title = title;

			Browser.Navigating += ( sender, e ) =>
			{
				// The http prefix also covers https. Cancelling keeps the view on the current page
				// while Launcher opens the link outside it.
				if ( e.Url.StartsWith( "mailto" ) || e.Url.StartsWith("http") || e.Url.StartsWith( "tel" ) )
				{
					Launcher.OpenAsync( new Uri( e.Url ) );
					e.Cancel = true;
				}
			};

			Assembly assembly = ( resourceAssembly != null ) ? resourceAssembly : typeof(HTML_Page).GetTypeInfo().Assembly;

			// A null name, or a resource that is not found, leaves htmlSource null and the page
			// blank.
			if ( html != null )
			{
				using ( var stream = assembly.GetManifestResourceStream( html ) )
				{
					if ( stream != null )
					{
						using ( var reader = new System.IO.StreamReader( stream ) )
						{
							string content = reader.ReadToEnd();

							htmlSource = new HtmlWebViewSource();
							htmlSource.BaseUrl = DependencyService.Get<IBaseUrl>().Get();

							// translate
							HtmlDocument document = new HtmlDocument();
							document.LoadHtml( content );
							HtmlNodeCollection transNodes = document.DocumentNode.SelectNodes( "//*[contains(@class, 'translate')]" );
							if ( transNodes != null )
							{
								foreach ( HtmlNode node in transNodes )
								{
									node.InnerHtml = TorroVik.Utils.Resources.AppResources.ResourceManager.GetString( node.Id, CultureInfo.CurrentUICulture );
								}

								htmlSource.Html = document.DocumentNode.OuterHtml;
							}
							else
							{
								htmlSource.Html = content;
							}

							Browser.Source = htmlSource;
							Browser.HtmlContent = htmlSource.Html;
						}
					}
				}
			}
		}

		protected override void OnAppearing()
		{
			// Reassigns the stored source each time the page appears; this is null if nothing was
			// loaded.
			Browser.Source = htmlSource;
		}
	}
}
