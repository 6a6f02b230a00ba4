/*
 * Picker subclass with only a constructor and no members added here.
 */
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
    public class RightAlignedPicker : Picker
    {
        public RightAlignedPicker() : base() { }

    }
}
