/*
 * Code-behind for a compiled XAML content page whose constructor only builds its markup-defined
 * UI.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoandingPage : ContentPage
    {
        public LoandingPage()
        {
            InitializeComponent();

        }
    }
}
