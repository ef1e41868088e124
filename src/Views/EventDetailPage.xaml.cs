using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventDetailPage : ContentPage
	{
		EventDetailPageViewModel eventDetailPageViewModel;

		public EventDetailPage(int id)
		{
			InitializeComponent();
			// The view model loads the event by id in its constructor.
			BindingContext = eventDetailPageViewModel = new EventDetailPageViewModel(this, id);
		}
	}
}
