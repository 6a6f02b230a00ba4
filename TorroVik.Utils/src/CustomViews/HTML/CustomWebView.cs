using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews.HTML
{
    /// <summary>
    /// WebView that also keeps the HTML it shows as text (HTML_Page sets both).
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty HtmlContentProperty =
            BindableProperty.Create(nameof(HtmlContent), typeof(string), typeof(CustomWebView));

        public string HtmlContent
        {
            get => (string)GetValue(HtmlContentProperty);
            set => SetValue(HtmlContentProperty, value);
        }
    }
}
