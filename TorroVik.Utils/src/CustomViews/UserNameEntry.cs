/*
 * Entry subclass with only a parameterless constructor and no added members.
 */
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
    public class UserNameEntry : Entry
    {
        public UserNameEntry() : base() { }

    }
}
