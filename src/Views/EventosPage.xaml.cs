using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventosPage : ContentPage
	{
		EventosPageViewModel eventosPageViewModel;

		public EventosPage()
		{
			InitializeComponent();
			// The view model loads the last events in its constructor.
			BindingContext = eventosPageViewModel = new EventosPageViewModel(this);
		}
	}
}
