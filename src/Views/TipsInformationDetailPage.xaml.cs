/*
 * Builds a page bound to a view model that receives the page itself and, optionally, an id; a
 * fallback label stays hidden until the cached image reports a load error.
 */
using Xamarin.Forms;
using ZenlaDor.ViewModels;
using FFImageLoading.Forms;

namespace ZenlaDor.Views
{
	public partial class TipsInformationDetailPage : ContentPage
	{
		private TipsInformationDetailPageViewModel tipsInformationDetailPageViewModel;

		public TipsInformationDetailPage()
		{
			InitializeComponent();
			// InitializeComponent must run first, because it creates the named label that this
			// line hides.
			LabelNohay.IsVisible = false;
			BindingContext = tipsInformationDetailPageViewModel = new TipsInformationDetailPageViewModel(this);
		}

		public TipsInformationDetailPage(int id)
		{
			InitializeComponent();
			LabelNohay.IsVisible = false;
			BindingContext = tipsInformationDetailPageViewModel = new TipsInformationDetailPageViewModel(this, id);
		}

		private void CachedImage_OnError(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
		{
			// Nothing hides the label again, so it stays visible after the first error.
			LabelNohay.IsVisible = true;
		}
	}
}
