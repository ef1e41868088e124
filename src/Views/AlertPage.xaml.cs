using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertPage : ContentPage
	{
		AlertPageViewModel alertPageViewModel;

		public AlertPage()
		{
			InitializeComponent();
			// The view model loads the last alerts in its constructor.
			BindingContext = alertPageViewModel = new AlertPageViewModel(this);
		}
	}
}
