/*
 * Fills a bindable list with alerts fetched from the API and drives navigation from the alert
 * page. LoadAlerts runs when the view model is built and again on refresh. It swaps in an empty
 * collection, checks connectivity, and fetches alerts through GetLastFiveAlerts. For each alert it
 * shortens the message and looks up an icon with a second API call before adding it. IsBusy and
 * IsVisible bracket every load, and the finally block restores them even after an early return.
 * Commands open an alert's detail page, the history page or the master menu, and the second
 * constructor also opens one alert's detail straight away.
 */
using ZenlaDor.Models;
using ZenlaDor.Services;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json.Linq;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Akavache;
using System.Reactive.Linq;
using Plugin.Connectivity;

namespace ZenlaDor.ViewModels
{
    public class AlertPageViewModel : BaseViewModel
    {
        private NavigationServices navigationServices;
        private MiratixApiClient miratixApiClient;
        private DialogService dialogService;
        Command refreshCommand;
        bool isVisible;
        string imageEvent;
        #region Atributos
        enum EventType
        {
            Huracam,
            Ciclon,
            Tornado,
            Tsunami,
            Terremoto,
            IncendioForestal,
            Inundacion
        }
        private RelayCommand<object> goToAlertDetailPageCommand;
        Command goToAlertPageCommand;
        ObservableCollection<AlertModel> itemsAlerts;
        int idAlert;
        #endregion
        #region Constructores
        /// <summary>
        /// Leaves idAlert at 0 and opens no detail page. The page binds to ItemsAlerts, which fills
        /// in as LoadAlerts proceeds.
        /// </summary>
        public AlertPageViewModel(Page page) : base(page)
        {
            Title = "Últimas Alertas";
            this.navigationServices = new NavigationServices();
            this.miratixApiClient = new MiratixApiClient();
            this.dialogService = new DialogService();
            IsVisible = true;
            // LoadAlerts is not awaited, so the constructor returns before the alerts arrive; it
            // reports its own failures.
            LoadAlerts();
            ShowMasterPage = new Command(ExecuteShowMasterPage);
        }

        /// <summary>
        /// Sets the same fields as the first constructor, loads the alerts once and opens the
        /// given alert.
        /// </summary>
        public AlertPageViewModel(Page page, int idAlert) : base(page)
        {
            this.idAlert = idAlert;
            Title = "Últimas Alertas";
            this.navigationServices = new NavigationServices();
            this.miratixApiClient = new MiratixApiClient();
            this.dialogService = new DialogService();
            IsVisible = true;
            LoadAlerts();
            ShowMasterPage = new Command(ExecuteShowMasterPage);
            // Navigation starts without waiting for the alert load to finish.
            GoToDetailPageByAlert(idAlert);
        }

        /// <summary>
        /// This is async void, so callers cannot await it. A navigation failure here is swallowed
        /// with no message, unlike in ExecuteGoToDetailPage.
        /// </summary>
        private async void GoToDetailPageByAlert(int idAlert)
        {
            try
            {
                await navigationServices.NavigationToAlertDetailPage(idAlert);
            }
            catch (Exception)
            {
            }
            
        }
        #endregion

        #region propiedades comandos
        public Command RefreshCommand
        {
            // The command is created on first read and then reused, so every binding gets the same
            // instance.
            get => refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));
        }
        #endregion
        #region Comandos

        /// <summary>
        /// IsBusy goes false when the alerts have loaded; LoadAlerts also resets IsBusy in its own
        /// finally.
        /// </summary>
        private async Task ExecuteRefreshCommand()
        {
            // IsBusy is set here as well as in LoadAlerts. The inner finally clears it first and
            // this one clears it again, so it ends false whichever way the load goes.
            IsBusy = true;
            try
            {
                await LoadAlerts();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// This hides BaseViewModel.IsVisible. Writes here change only this class's field and leave
        /// the base field at its own value, though both raise the same property name.
        /// </summary>
        public bool IsVisible
        {
            set
            {
                isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
            get => isVisible;
        }
        public string ImageEvent
        {
            set
            {
                imageEvent = value;
                RaisePropertyChanged(nameof(ImageEvent));
            }
            get => imageEvent;
        }
        public RelayCommand<object> GoToAlertDetailPageCommand
        {
            // ExecuteGoToDetailPage is async void, so Execute returns before navigation ends and
            // any error is handled inside that method.
            get => goToAlertDetailPageCommand ?? (goToAlertDetailPageCommand = new RelayCommand<object>((obj) => ExecuteGoToDetailPage(obj)));
        }
        /// <summary>
        /// The command parameter must be an AlertModel; anything else fails the cast and shows a
        /// message.
        /// </summary>
        private async void ExecuteGoToDetailPage(object obj)
        {
            try
            {
                // A null parameter passes the cast, but alert.Id then throws and lands in the same
                // catch and message.
                var alert = (AlertModel)obj;
                await navigationServices.NavigationToAlertDetailPage(alert.Id);
            }
            catch (Exception)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
        }
        public Command GoToAlertPageCommand
        {
            get => goToAlertPageCommand ?? (goToAlertPageCommand = new Command(async () => await ExecuteGoToAlertPageCommand()));
        }

        private async Task ExecuteGoToAlertPageCommand()
        {
            // There is no try/catch here, so a failed navigation faults the command's async lambda
            // instead of showing a dialog.
            await navigationServices.NavigationToHistoryAlertPage();
        }

        private void ExecuteShowMasterPage()
        {

            // Opens the menu by setting IsPresented on the app's master page, which requires
            // App.Master to be set before the command runs.
            App.Master.IsPresented = true;

        }
        public Command ShowMasterPage { get; }

        #endregion
        #region Otros
        public ObservableCollection<AlertModel> ItemsAlerts
        {
            set
            {
                itemsAlerts = value;
                RaisePropertyChanged(nameof(ItemsAlerts));
            }
            get => itemsAlerts;
        }
        private async Task LoadAlerts()
        {
            // Assigning a new collection, rather than clearing the old one, raises ItemsAlerts, so
            // the list empties at once and each later Add appears as it happens.
            ItemsAlerts = new ObservableCollection<AlertModel>();
            IsVisible = false;
            IsBusy = true;
            try
            {
               
                // When offline it returns early, and the finally below still resets IsBusy and
                // IsVisible, leaving an empty list.
                if (!CrossConnectivity.Current.IsConnected){
                    await dialogService.ShowMessage("Internet", "Revise su Conexion a internet... e intente denuevo");
                    return;

                }
                var alerts = await miratixApiClient.GetLastFiveAlerts();
                if (alerts != null)
                {
                    foreach (var alert in alerts)
                    {

                        // Uses the base shortening rule. A 100-character message becomes its first
                        // 60 characters plus " ...", a 20-character one keeps its text and still
                        // gets " ...", and a null or empty one becomes the placeholder text.
                        alert.message = setLenghtMessage(alert.message);
                        // Makes one awaited API call per alert, one after another. If any call
                        // throws, including on a null Event, the catch shows a message and the
                        // alerts already added stay listed.
                        alert.ImageEvent = await SetImageEvent(alert.Event.event_type_id);
                        ItemsAlerts.Add(alert);

                    }

                }
                else
                {
                    // A null result from the client adds a single placeholder row; an exception
                    // shows a message instead.
                    ItemsAlerts.Add(new AlertModel
                    {
                        message = "No hay alertas"
                    });
                }

                
            }
            catch (Exception)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
            }
        }

        /// <summary>
        /// Maps an event-type name from the API to an icon file; unknown names fall back to the
        /// hurricane icon.
        /// </summary>
        private async Task<string> SetImageEvent(int eventtypeId)
        {
            
                // The first argument is an empty string and the id comes from the alert's Event. A
                // null result makes eventType.Name throw, which reaches LoadAlerts' catch.
                var eventType = await miratixApiClient.GetEventType("",eventtypeId);

                // Matches are exact and case-sensitive, accents included, so "Huracan" without the
                // accent falls to default. Several names share an icon: Ciclón shares Huracán's,
                // and Deslizamiento de tierra shares Tsunami's.
                switch (eventType.Name)
                {
                   
                    case "Huracán":
                        return "ic_huracan.png";
                    case "Ciclón":
                        return "ic_huracan.png";
                    case "Tormenta Tropical":
                        return "ic_tormenta_tropical.png";
                    case "Inundación":
                        return "ic_inundacion.png";
                    case "Tornado":
                        return "ic_home_raining.png";
                    case "Terremoto":
                        return "ic_terremoto.png";
                    case "Incendio Forestal":
                        return "ic_incendio.png";
                    case "Tsunami":
                        return "ic_tsunami.png";
                    case "Deslizamiento de tierra":
                        return "ic_tsunami.png";
                    case "Vaguada":
                        return "ic_vaguada.png";
                    case "Vaguada frontal":
                        return "ic_vaguada_frontal.png";
                    default:
                        return "ic_huracan.png";
                }
            
        }
        #endregion
    }
}
