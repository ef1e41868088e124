using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		HomePageViewModel homePageViewModel;

		public HomePage()
		{
			InitializeComponent();
			// The view model loads the home items in its constructor.
			BindingContext = homePageViewModel = new HomePageViewModel(this);
		}
	}
}
