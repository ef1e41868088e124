/*
 * Builds the page and binds it to a new RecoverPasswordPageViewModel that receives the page
 * itself.
 */
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecoverPasswordPage : ContentPage
	{
		RecoverPasswordPageViewModel recoverPasswordPageViewModel;

		public RecoverPasswordPage()
		{
			InitializeComponent();
			BindingContext = recoverPasswordPageViewModel = new RecoverPasswordPageViewModel(this);
		}
	}
}
