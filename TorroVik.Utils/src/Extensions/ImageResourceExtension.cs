/*
 * XAML markup extension that loads an embedded image, taking the assembly name from the text
 * before '.Images' in Source: for example 'App.Core.Images.logo.png' loads from 'App.Core'.
 */
using System;
using System.Reflection;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.Extensions
{
	[ContentProperty("Source")]
	public class ImageResourceExtension : IMarkupExtension
	{
		public string Source { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Source == null)
			{
				return null;
			}

			return ImageSource.FromResource(Source, Assembly.Load(Source.Split(new [] {".Images"}, StringSplitOptions.None)[0]));
		}
	}
}
