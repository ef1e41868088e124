/*
 * Binds AlertHistoryPageViewModel and, each time the page appears, has ProvincePicker fill the
 * province picker; Fill returns at once once the picker holds items.
 */
using ZenlaDor.Helpers;
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertHistoryPage : ContentPage
	{
		AlertHistoryPageViewModel alertHistoryPageViewModel;

		public AlertHistoryPage()
		{
			InitializeComponent();
			BindingContext = alertHistoryPageViewModel = new AlertHistoryPageViewModel(this);
		}

		protected async override void OnAppearing()
		{
			await ProvincePicker.Fill(this, PickerProvi, alertHistoryPageViewModel);
		}
	}
}
