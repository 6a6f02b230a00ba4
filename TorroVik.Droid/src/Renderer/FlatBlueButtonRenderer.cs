/*
 * Registered for the base Xamarin.Forms Button type, so every Button in the app is rendered with
 * this background drawable, white text, no forced capitals and a text size in sp.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using TorroVik.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Button), typeof(FlatBlueButtonRenderer))]
namespace TorroVik.Droid.Renderer
{
    class FlatBlueButtonRenderer : ButtonRenderer
    {
        public FlatBlueButtonRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // The native button can be null here, and the styling is applied only when it exists.
            if (Control != null)
            {
                Android.Widget.Button button = Control;

                button.SetBackgroundResource(Resource.Drawable.button_shape);
                button.SetTextColor(Android.Graphics.Color.ParseColor("#FFFFFF"));
                button.SetAllCaps(false);
                // Font size is taken from the new Forms element, so each button keeps the size set
                // in shared code.
                button.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)e.NewElement.FontSize);
            }
        }
    }
}
