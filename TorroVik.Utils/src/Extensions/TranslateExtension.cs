/*
 * XAML markup extension that returns the AppResources string whose key is Text, in the current UI
 * culture. A null Text gives null, and every lookup creates a new ResourceManager.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.Extensions
{
	[ContentProperty("Text")]
	public class TranslateExtension : IMarkupExtension
	{
		const string ResourceId = "TorroVik.Utils.Resources.AppResources";

		public string Text { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Text == null)
			{
				return null;
			}

			ResourceManager resmgr = new ResourceManager(ResourceId, typeof(AppResources).GetTypeInfo().Assembly);

			return resmgr.GetString(Text, CultureInfo.CurrentUICulture);
		}
	}
}
