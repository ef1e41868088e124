// Stand-in for Xamarin.Auth.XamarinForms: the page that shows an authenticator's sign-in.
using Xamarin.Auth;
using Xamarin.Forms;

namespace Xamarin.Auth.XamarinForms
{
    public class AuthenticatorPage : ContentPage
    {
        public OAuth2Authenticator Authenticator { get; set; }
    }
}
