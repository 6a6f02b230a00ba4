/*
 * Restyles Xamarin.Forms buttons on Android: after the base renderer builds the native AppCompat
 * button, it swaps the background for the button_imitation drawable, turns off all-caps text and
 * sets the text size from the element.
 */
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using TorroVik.Droid;
using TorroVik.Droid.DSImplementations.FontAwesome6;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using AppCompatButton = AndroidX.AppCompat.Widget.AppCompatButton;

namespace TorroVik.Droid
{
    public class FlatGrayButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ButtonRenderer
    {
        public FlatGrayButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                AppCompatButton button = (AppCompatButton)Control;
                button.SetBackgroundResource(Resource.Drawable.button_imitation);
                button.SetAllCaps(false);
                // FontSize is read as dp, so a FontSize of 14 gives 14 dp text at any screen
                // density.
                button.SetTextSize(global::Android.Util.ComplexUnitType.Dip, (float)e.NewElement.FontSize);
            }
        }
    }
}
