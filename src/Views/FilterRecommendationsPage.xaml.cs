/*
 * Builds the page and sets its binding context to a new FilterRecommendationsPageViewModel that is
 * given the page itself.
 */
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FilterRecommendationsPage : ContentPage
	{
		FilterRecommendationsPageViewModel filterRecommendationsPageViewModel;

		public FilterRecommendationsPage()
		{
			InitializeComponent();
			BindingContext = filterRecommendationsPageViewModel = new FilterRecommendationsPageViewModel(this);
		}
	}
}
