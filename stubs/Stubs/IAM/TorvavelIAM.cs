// Stand-in for the sign-in service (TorroVik.IAM), which is not rebuilt: nobody is logged in and
// every login is refused, so the wizards take their offline paths. It keeps the app property
// "wasLoggedIn" that the wizards read ("false" here, as no login ever succeeds).
using Xamarin.Auth;
using Xamarin.Forms;

namespace TorroVik.IAM
{
    public static class TorvavelIAM
    {
        public const string WasLoggedInPropertiesKey = "wasLoggedIn";

        /// <summary>Never logged in; the running app's "wasLoggedIn" is set to "false" where it is missing.</summary>
        public static bool IsUserLoggedIn
        {
            get
            {
                if (Application.Current != null && !Application.Current.Properties.ContainsKey(WasLoggedInPropertiesKey))
                    Application.Current.Properties[WasLoggedInPropertiesKey] = "false";
                return false;
            }
        }

        /// <summary>Refuses: Completed is raised with IsAuthenticated false once the caller has subscribed.</summary>
        public static void Login()
            => Device.BeginInvokeOnMainThread(() => AuthenticationState.Authenticator.OnCancelled());
    }

    public static class AuthenticationState
    {
        public static Authenticator Authenticator { get; } = new Authenticator();
    }
}
