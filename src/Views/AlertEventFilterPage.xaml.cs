using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertEventFilterPage : ContentPage
	{
		AlertEventFilterPageViewModel alertEventFilterPageViewModel;

		public AlertEventFilterPage(string title)
		{
			InitializeComponent();
			// The view model picks the segment and the page title from the title it is given.
			BindingContext = alertEventFilterPageViewModel = new AlertEventFilterPageViewModel(this, title);
		}
	}
}
