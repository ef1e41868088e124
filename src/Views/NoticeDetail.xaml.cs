using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoticeDetail : ContentPage
	{
		NoticeDetailViewModel noticeDetailViewModel;

		public NoticeDetail(int id)
		{
			InitializeComponent();
			// The view model loads the notice by id in its constructor.
			BindingContext = noticeDetailViewModel = new NoticeDetailViewModel(this, id);
		}
	}
}
