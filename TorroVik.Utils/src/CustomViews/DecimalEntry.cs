/*
 * An Entry that requests a numeric keyboard and changes nothing else.
 */
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
    public class DecimalEntry:Entry
    {
        public DecimalEntry()
        {
            Keyboard = Keyboard.Numeric;
        }
    }
}
