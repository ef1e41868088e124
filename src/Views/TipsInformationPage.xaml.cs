using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TipsInformationPage : ContentPage
	{
		TipsInformationPageViewModel tipsInformationPageViewModel;

		public TipsInformationPage()
		{
			InitializeComponent();
			// The view model loads the tips in its constructor.
			BindingContext = tipsInformationPageViewModel = new TipsInformationPageViewModel(this);
		}
	}
}
