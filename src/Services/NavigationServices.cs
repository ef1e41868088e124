/*
 * Moves the app between pages. Every call but SetHomePage, ExitSession and
 * NavigateToFacebookPageAuth goes through App.Master, which the MasterPage constructor sets, so
 * those calls need a MasterPage built first (SetHomePage builds one). Menu choices replace the
 * whole Detail. Detail pages and filters are pushed on the Detail's own stack, so back returns to
 * the section they came from. ExitSession and NavigateToFacebookPageAuth use
 * Application.Current.MainPage, which lets them run before or after the master exists.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaDor.Interfaces;
using ZenlaDor.Views;

namespace ZenlaDor.Services
{
    /// <summary>
    /// Navegacion de la app: el menu cambia el Detail de la pagina maestra y las demas paginas
    /// se agregan a la pila del Detail.
    /// </summary>
    public class NavigationServices : INavigationService
    {
        /// <summary>
        /// Used only for the "Acerca de" message; each instance gets its own.
        /// </summary>
        DialogService dialogService = new DialogService();

        /// <summary>
        /// Abre la seccion del menu por su titulo y cierra el menu.
        /// </summary>
        public async Task NavigationMenu(string NamePage)
        {
            Page page;
            // Each known title builds a fresh page, so a section always reloads. An unknown title
            // returns early and leaves both the Detail and the menu as they are.
            switch (NamePage)
            {
                case "Inicio": page = new HomePage(); break;
                case "Alertas": page = new AlertPage(); break;
                case "Avisos": page = new NoticesPage(); break;
                case "Estado del tiempo": page = new WeatherPage(); break;
                case "Recomendaciones": page = new RecommendationsPage(); break;
                case "Albergues": page = new LocationPage(); break;
                case "Eventos": page = new EventosPage(); break;
                case "Mapa meteorológico": page = new MapTrayectorioPage(); break;
                case "Info-Clima RD": page = new ObservatoryPage(); break;
                case "Reporte ciudadano": page = new ReportPage(); break;
                case "Tips Informativos": page = new TipsInformationPage(); break;
                case "Acerca de AlertaMIRATIX":
                    // The menu closes before the alert, so the message shows over the current
                    // Detail, which stays in place.
                    App.Master.IsPresented = false;
                    await dialogService.ShowMessage(NamePage, "Sigue las alertas del MIRATIX descargando el App: AlertaMIRATIX para iOS y Android.");
                    return;
                default: return;
            }
            // Wrapping the page in a new NavigationPage drops whatever the previous Detail had
            // pushed. Setting IsPresented afterwards hides the menu.
            App.Master.Detail = new NavigationPage(page);
            App.Master.IsPresented = false;
        }

        /// <summary>
        /// Abre el filtro de alertas y eventos con ese titulo.
        /// </summary>
        public async Task NavigationEvent(string NamePage)
        {
            // The title is passed on as given; the filter page's view model picks its segment from
            // it.
            await App.Master.Detail.Navigation.PushAsync(new AlertEventFilterPage(NamePage));
        }

        public async Task NavigationBack()
        {
            await App.Master.Detail.Navigation.PopAsync();
        }

        public void SetHomePage()
        {
            // Building MasterPage also sets App.Master and shows HomePage as the first Detail.
            Application.Current.MainPage = new MasterPage();
        }

        public void ExitSession()
        {
            // WelcomePage needs a NavigationPage root, because its commands push the login pages
            // on Application.Current.MainPage.
            Application.Current.MainPage = new NavigationPage(new WelcomePage());
        }

        /// <summary>
        /// Abre el detalle de un elemento de la pagina de inicio segun la pagina de origen.
        /// </summary>
        public async Task NavigateFromHomeToDetail(string originPage, int id)
        {
            Page page;
            // For example ("Event", 7) pushes EventDetailPage(7); an origin not listed here pushes
            // nothing.
            switch (originPage)
            {
                case "Alert": page = new AlertDetailPage(id); break;
                case "Event": page = new EventDetailPage(id); break;
                case "Recommen": page = new RecommendationsDetailPage(id); break;
                case "Tips": page = new TipsInformationDetailPage(id); break;
                default: return;
            }
            await App.Master.Detail.Navigation.PushAsync(page);
        }

        public async Task NavigationToAlertDetailPage(int id)
        {
            await App.Master.Detail.Navigation.PushAsync(new AlertDetailPage(id));
        }

        public async Task NavigationToEventDetail(int id)
        {
            await App.Master.Detail.Navigation.PushAsync(new EventDetailPage(id));
        }

        public async Task NavigationToHistoryAlertPage()
        {
            await App.Master.Detail.Navigation.PushAsync(new AlertHistoryPage());
        }

        public async Task NavigationToHistoryPage()
        {
            await App.Master.Detail.Navigation.PushAsync(new HistoryEventsPage());
        }

        public async Task NavigationToAlberguesPage()
        {
            await App.Master.Detail.Navigation.PushAsync(new AlberguesPage());
        }

        public async Task NavigationToProfilePage()
        {
            await App.Master.Detail.Navigation.PushAsync(new ProfileConfigPage());
        }

        public async Task NavigationUpdateProfilePage()
        {
            await App.Master.Detail.Navigation.PushAsync(new UpdateProfilePage());
        }

        public async Task NavigationToFilterRecommen()
        {
            await App.Master.Detail.Navigation.PushAsync(new FilterRecommendationsPage());
        }

        public async Task GotoTipsDetail(int id)
        {
            await App.Master.Detail.Navigation.PushAsync(new TipsInformationDetailPage(id));
        }

        /// <summary>
        /// Se usa antes de que exista la pagina maestra: agrega el login de facebook a la pila actual.
        /// </summary>
        public async Task NavigateToFacebookPageAuth()
        {
            // Pushes on MainPage's stack, so it is meant for the welcome NavigationPage.
            await Application.Current.MainPage.Navigation.PushAsync(new LoginFacebookPage());
        }
    }
}
