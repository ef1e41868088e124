using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenlaDor.ViewModels;

namespace ZenlaDor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : MasterDetailPage
    {
        MasterPageViewModel masterPageViewModel;

        public MasterPage()
        {
            InitializeComponent();
            // Set first, so the pages built below already reach this master through App.Master.
            App.Master = this;
            Master = new MenuPage();
            Detail = new NavigationPage(new HomePage());
            BindingContext = masterPageViewModel = new MasterPageViewModel(this);
        }
    }
}
