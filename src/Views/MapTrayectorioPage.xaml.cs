/*
 * Shows a map page whose image view first loads an animated GIF from the shared API base URL. A
 * private method can instead fill that view with inline HTML that embeds a remote radar image.
 */
using Xamarin.Forms;
using ZenlaDor.ViewModels;
using ZenlaDor.Services;

namespace ZenlaDor.Views
{
    public partial class MapTrayectorioPage : ContentPage
    {
        MiratixApiClient miratixApiClient;
        MapTracyectoriaViewModel mapTracyectoriaViewModel;
        public MapTrayectorioPage()
        {
            InitializeComponent();
            ProGif.Source = AppCommonData.UrlMiratixApi + "/mapa_clima.gif";
            miratixApiClient = new MiratixApiClient();
            // The view model receives the page itself, and the same instance is both stored in the
            // field and set as the binding context.
            this.BindingContext = mapTracyectoriaViewModel = new MapTracyectoriaViewModel(this);
        }

        private async void returda()
        {
            int anchoIma = 300;
            int altoIma = 500;
            var htmlWebsiteSource = new HtmlWebViewSource();
            htmlWebsiteSource.Html = string.Empty;
            // The width and height go into both the image query and the img attributes, so a 300
            // by 500 image is requested and shown at that size.
            htmlWebsiteSource.Html = "<html><body style=\"margin:0px; padding:0px;\"><img src=http://api.wunderground.com/api/YOUR_API_KEY/animatedradar/image.gif?centerlat=18.4866667&centerlon=-70.8944999" + "&newmaps=1&radius=200&width=" + anchoIma + "&height=" + altoIma + "&rainsnow=1&smooth=1&timelabel=1&timelabel.y=10&num=5&delay=50\"" + " width=\"" + anchoIma + "\" height=\"" + altoIma + "\"></body></html>";
            ProGif.Source = htmlWebsiteSource;
        }
    }
}
