/*
 * Code-behind for a content page whose constructor builds its markup-defined UI.
 */
using Xamarin.Forms;

namespace ZenlaDor.Views
{
    public partial class LoginTwiterPage : ContentPage
    {
        public LoginTwiterPage()
        {
            InitializeComponent();
        }
    }
}
