/*
 * Code-behind for the notices page: it binds the page to a view model that receives the page
 * itself, and clears the list's selection after each tap.
 */
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoticesPage
	{
		NoticesViewModel noticesViewModel;

		public NoticesPage()
		{
			InitializeComponent();

			BindingContext = noticesViewModel = new NoticesViewModel(this);
		}			

		void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			// Resetting the selection removes the tapped row's highlight.
			ListViewNotice.SelectedItem = null;
		}
	}
}
