/*
 * Binds a new AddProvincePageViewModel and, on each appearance, asks ProvincePicker to fill the
 * province picker, which it does only while the picker is empty.
 */
using ZenlaDor.Helpers;
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddProvincePage : ContentPage
	{
		AddProvincePageViewModel addProvincePageViewModel;

		public AddProvincePage()
		{
			InitializeComponent();
			BindingContext = addProvincePageViewModel = new AddProvincePageViewModel(this);
		}

		protected async override void OnAppearing()
		{
			await ProvincePicker.Fill(this, PickerProvi, addProvincePageViewModel);
		}
	}
}
