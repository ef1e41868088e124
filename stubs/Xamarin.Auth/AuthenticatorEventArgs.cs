// Stand-in for Xamarin.Auth: the arguments of the authenticator's Completed and Error events.
using System;

namespace Xamarin.Auth
{
    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        /// <summary>
        /// The signed-in account; null when the user cancelled.
        /// </summary>
        public Account Account { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
