/*
 * Xamarin.Forms page that builds its XAML layout, then binds to a view model given the page
 * itself.
 */
using Xamarin.Forms;
using ZenlaDor.ViewModels;

namespace ZenlaDor.Views
{
	public partial class ReportPage : ContentPage
	{
		ReportPageViewModel reportPageViewModel;

		public ReportPage()
		{
			InitializeComponent();
			// Set after InitializeComponent so the context reaches the elements the XAML created.
			BindingContext = reportPageViewModel = new ReportPageViewModel(this);
		}
	}
}
