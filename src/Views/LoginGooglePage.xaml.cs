/*
 * Starts a Google OAuth2 sign-in when a button is clicked. The handler picks a client ID and
 * redirect URI for the runtime platform, builds an OAuth2Authenticator that uses the native login
 * UI, and attaches handlers that report the outcome in an alert. The authenticator is stored in
 * AuthenticationState and then shown inside a modal AuthenticatorPage, and its Completed or Error
 * handler runs when the flow ends.
 */
using System;
using ZenlaDor.Helpers;
using Xamarin.Auth;
using Xamarin.Auth.XamarinForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class LoginGooglePage : ContentPage
    {
        public LoginGooglePage()
        {
            InitializeComponent();
        }
        protected void ButtonGoogle_Clicked(object sender, EventArgs e)
        {
            // This value is kept on any platform other than Android or iOS, because neither switch
            // case matches.
            var clientId = "oops something is wrong!";
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    clientId = "YOUR_ANDROID_CLIENT_ID.apps.googleusercontent.com";
                    break;
                case Device.iOS:
                    clientId = "YOUR_IOS_CLIENT_ID.apps.googleusercontent.com";
                    break;
            }

            // Stays null on other platforms; this switch pairs each redirect URI with the client
            // ID chosen above for the same platform.
            string redirectUri = null;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    redirectUri = "com.googleusercontent.apps.your-android-client-id:oauth2redirect";
                    break;
                case Device.iOS:
                    redirectUri = "com.xamarin.traditional.standard.samples.oauth.providers.ios:/oauth2redirect";
                    break;
            }

            // No client secret is sent, and the scope asks only for the user's email address;
            // isUsingNativeUI selects the system browser flow rather than an embedded web view.
            var authenticator = new OAuth2Authenticator(
               clientId: clientId,
               clientSecret: null,
               scope: "https://www.googleapis.com/auth/userinfo.email",
               authorizeUrl: new System.Uri("https://accounts.google.com/o/oauth2/auth"),
               redirectUrl: new System.Uri(redirectUri),
               accessTokenUrl: new System.Uri("https://www.googleapis.com/oauth2/v4/token"),
               getUsernameAsync: null,
               isUsingNativeUI: true);

            authenticator.AllowCancel = true;

            authenticator.Completed += (s, ea) =>
            {
                var builder = new System.Text.StringBuilder();
                // A null account, or an account without properties, is reported as not
                // authenticated; otherwise the alert shows the account's access_token property.
                if (ea.Account != null && ea.Account.Properties != null)
                {
                    builder.Append("Token = ").AppendLine($"{ea.Account.Properties["access_token"]}");
                }
                else
                {
                    builder.Append("Not authenticated ")
                        .AppendLine($"Account.Properties does not exist");
                }

                DisplayAlert("Authentication Results", builder.ToString(), "OK");
            };

            authenticator.Error += (s, ea) =>
            {
                var builder = new System.Text.StringBuilder();
                builder.Append("Error = ").AppendLine($"{ea.Message}");

                DisplayAlert("Authentication Error", builder.ToString(), "OK");
            };

            // The authenticator is stored before the login page is presented, so it can still be
            // reached outside this handler while the flow runs.
            AuthenticationState.Authenticator = authenticator;
            PresentUILoginScreen(authenticator);
        }
        /// <summary>
        /// The authenticator page is wrapped in its own NavigationPage, so it is shown as a modal
        /// page: a NavigationPage cannot be pushed onto this page's navigation stack.
        /// </summary>
        async void PresentUILoginScreen(OAuth2Authenticator authenticator)
        {
            var page = new NavigationPage(
                new AuthenticatorPage { Authenticator = authenticator });

            await Navigation.PushModalAsync(page);
        }  


    }
}
