/*
 * Restyles a RangeSliderControl when the effect is attached: it sets the active color and decodes
 * one drawable into a bitmap used for both the normal and the pressed thumb.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using Xamarin.RangeSlider;

namespace TorroVik.Droid.PlatformEffects
{
    public class RangeSliderEffect: PlatformEffect
    {
        protected override void OnAttached()
        {
            // The cast throws if the effect is attached to any other control type.
            RangeSliderControl slider = (RangeSliderControl)Control;

            Context context = Application.Context;
            Bitmap thumb = BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.smallerElipse);

            slider.ActiveColor = Android.Graphics.Color.ParseColor("#8797b4");
            slider.SetCustomThumbImage(thumb);
            slider.SetCustomThumbPressedImage(thumb);
        }

        /// <summary>
        /// Nothing is undone on detach, so the styling stays on the control.
        /// </summary>
        protected override void OnDetached()
        {
        }
    }
}
