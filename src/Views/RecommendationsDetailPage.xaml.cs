using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecommendationsDetailPage : ContentPage
	{
		RecommendationsDetailPageViewModel recommendationsDetailPageViewModel;

		public RecommendationsDetailPage(int id)
		{
			InitializeComponent();
			// The view model loads the recommendation by id in its constructor.
			BindingContext = recommendationsDetailPageViewModel = new RecommendationsDetailPageViewModel(this, id);
		}
	}
}
