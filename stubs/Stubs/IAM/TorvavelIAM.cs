// Stand-in for the sign-in service (TorroVik.IAM), which is not rebuilt: Login signs a stand-in
// account in at once (no credentials checked, no server), and the user stays signed in until the
// app ends. It keeps the app property "wasLoggedIn" that the wizards read: "true" once a login has
// succeeded, so that a new start asks to log in again.
using Xamarin.Auth;
using Xamarin.Forms;

namespace TorroVik.IAM
{
    public static class TorvavelIAM
    {
        public const string WasLoggedInPropertiesKey = "wasLoggedIn";

        static Application signedInApp;

        /// <summary>Signed in from a Login until the app ends; the running app's "wasLoggedIn" is set to "false" where it is missing.</summary>
        public static bool IsUserLoggedIn
        {
            get
            {
                if (Application.Current != null && !Application.Current.Properties.ContainsKey(WasLoggedInPropertiesKey))
                    Application.Current.Properties[WasLoggedInPropertiesKey] = "false";
                return signedInApp != null && signedInApp == Application.Current;
            }
        }

        /// <summary>Signs in: Completed is raised with IsAuthenticated true once the caller has subscribed.</summary>
        public static void Login()
        {
            signedInApp = Application.Current;
            Application.Current.Properties[WasLoggedInPropertiesKey] = "true";
            Device.BeginInvokeOnMainThread(() => AuthenticationState.Authenticator.OnSucceeded());
        }
    }

    public static class AuthenticationState
    {
        public static Authenticator Authenticator { get; } = new Authenticator();
    }
}
