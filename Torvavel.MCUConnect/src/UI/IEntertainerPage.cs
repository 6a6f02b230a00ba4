using Xamarin.Forms;

namespace Torvavel.MCUConnect.UI
{
    /// <summary>
    /// A page that shows the Entertainer's busy overlay: the indicator with its texts label in
    /// their StackLayout, placed in the page's AbsoluteLayout.
    /// </summary>
    public interface IEntertainerPage
    {
        ActivityIndicator Indicator { get; }
        StackLayout IndicatorLayout { get; }
        AbsoluteLayout BaseLayout { get; }
        Label SmartAlek { get; }
        bool ShowActivityIndicator { get; set; }
    }
}
