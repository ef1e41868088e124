using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertDetailPage : ContentPage
	{
		AlertDetailPageViewModel alertDetailPageViewModel;

		public AlertDetailPage(int id)
		{
			InitializeComponent();
			// The view model loads the alert by id in its constructor.
			BindingContext = alertDetailPageViewModel = new AlertDetailPageViewModel(this, id);
		}
	}
}
