/*
 * Declares a delegate for handlers taking a sender and CredentialEventArgs.
 */
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
    public delegate void CredentialHandler(object sender, CredentialEventArgs eventArgs);
}
