/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML and binds it to a view model.
 */
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ZenlaDor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileConfigPage : ContentPage
    {
        ProfileConfigPageViewModel profileConfigPageViewModel;

        public ProfileConfigPage()
        {
            InitializeComponent();
            // One view model instance, given this page, becomes the binding source and is also
            // kept in the field.
            BindingContext = profileConfigPageViewModel = new ProfileConfigPageViewModel(this);
        }
    }
}
