// Stand-in for FFImageLoading.Svg.Forms (not served here): an SVG image control that shows a blank
// placeholder; it keeps the Source it is given so that the page and the host can name it.
using System.Reflection;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }

    public class ImageSourceConverter : Xamarin.Forms.TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => ImageSource.FromFile(value);
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }

    public static class SvgImageSource
    {
        public static ImageSource FromResource(string resource, Assembly assembly = null) =>
            ImageSource.FromResource(resource, assembly);
    }
}
