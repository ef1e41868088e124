/*
 * Code-behind for a compiled XAML content page; the constructor builds the UI defined in the
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginFacebookPage : ContentPage
    {
        public LoginFacebookPage()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
        }
    }
}
