// Stand-in for Xamarin.Auth: a signed-in account and what the provider returned for it.
using System.Collections.Generic;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = properties == null ? null : new Dictionary<string, string>(properties);
        }

        public string Username { get; }

        public Dictionary<string, string> Properties { get; }
    }
}
