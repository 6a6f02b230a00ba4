/*
 * Label subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
    public class LabelHtml : Label
    {
        public LabelHtml()
        {
        }
    }
}
