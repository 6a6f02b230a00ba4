// Stand-in for OxyPlot.Xamarin.Forms (not served here): a view that holds an OxyPlot.Core PlotModel.
// Nothing draws it.
using OxyPlot;
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View
    {
        public static readonly BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView));

        public PlotModel Model { get => (PlotModel)GetValue(ModelProperty); set => SetValue(ModelProperty, value); }
    }
}

namespace OxyPlot.Xamarin.Forms
{
    public static class ExtensionMethods
    {
        public static OxyColor ToOxyColor(this global::Xamarin.Forms.Color color)
            => OxyColor.FromArgb((byte)(color.A * 255), (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255));
    }
}
