// Stand-in for the Xamarin.Auth package (not served here): only the members the code calls.
using System;

namespace Xamarin.Auth
{
    public class Authenticator
    {
        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public void OnSucceeded() => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(true));
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(bool isAuthenticated) => IsAuthenticated = isAuthenticated;

        public bool IsAuthenticated { get; }
    }
}
