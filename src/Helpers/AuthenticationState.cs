using Xamarin.Auth;

namespace ZenlaDor.Helpers
{
    /// <summary>
    /// Keeps the authenticator of the sign-in in progress (set by LoginGooglePage).
    /// </summary>
    public static class AuthenticationState
    {
        public static OAuth2Authenticator Authenticator;
    }
}
