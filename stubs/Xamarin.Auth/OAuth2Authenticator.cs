// Stand-in for Xamarin.Auth: the OAuth 2 sign-in, completed by the host's sign-in stand-in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class OAuth2Authenticator
    {
        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, Func<IDictionary<string, string>, Task<string>> getUsernameAsync, bool isUsingNativeUI)
        {
        }

        public bool AllowCancel { get; set; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        // Never raised here: the host's sign-in stand-in does not fail.
#pragma warning disable CS0067
        public event EventHandler<AuthenticatorErrorEventArgs> Error;
#pragma warning restore CS0067

        /// <summary>
        /// Ends the sign-in: with the signed-in account, or with null when the user cancelled.
        /// </summary>
        public void Complete(Account account)
        {
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }
    }
}
