/*
 * RangeSlider that, on construction, attaches the effect resolved under the name
 * "EffectsSlider.RangeSliderEffect".
 */
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
    public class RangeSliderWithEffect : Xamarin.RangeSlider.Forms.RangeSlider
    {
        public RangeSliderWithEffect() : base()
        {
            Effects.Add(Effect.Resolve("EffectsSlider.RangeSliderEffect"));
        }
    }
}
