/*
 * Binds AvoidRegisterPageViewModel and, whenever the page appears, passes the picker and view
 * model to ProvincePicker.Fill, which loads provinces only while the picker is empty.
 */
using ZenlaDor.Helpers;
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AvoidRegisterPage : ContentPage
	{
		AvoidRegisterPageViewModel avoidRegisterPageViewModel;

		public AvoidRegisterPage()
		{
			InitializeComponent();
			BindingContext = avoidRegisterPageViewModel = new AvoidRegisterPageViewModel(this);
		}

		protected async override void OnAppearing()
		{
			await ProvincePicker.Fill(this, PickerProvi, avoidRegisterPageViewModel);
		}
	}
}
