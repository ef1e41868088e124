/*
 * Shows one alert's details. The constructor starts FillDetailById, which fetches the alert by id
 * and sets its image url, event name, icon, capitalised Spanish date and message. FillDetailById
 * then starts two loaders without awaiting them: one resolves each affected province's name with
 * its own request, the other keeps the recommendations for the alert's event type. Commands open
 * the affected-provinces page, share the message with the image url, open the generating event and
 * open a recommendation. Three of these commands report CanExecute false while IsBusy is true.
 * Failures either show a fixed message or are swallowed, leaving properties at their earlier
 * values.
 */
using ZenlaDor.Models;
using ZenlaDor.Services;
using ZenlaDor.Views;
using FreshMvvm;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    /// <summary>
    /// This classe is use for view detail event activete
    /// </summary>
    public class AlertDetailPageViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// Assigned at the end of the constructor; FillDetailById does not use it, only the
        /// commands do.
        /// </summary>
        private NavigationServices navigationServices;
        private MiratixApiClient miratixApiClient;
        /// <summary>
        /// Set by FillDetailById once the fetch returns; until then GotoEventGenere dereferences
        /// null and its catch ends the command quietly.
        /// </summary>
        private AlertModel alert;
        /// <summary>
        /// Created at field initialisation, so FillDetailById's catch can use it even while the
        /// constructor is still running.
        /// </summary>
        private DialogService dialogService = new DialogService();

        #endregion Variables

        #region commads

        /// <summary>
        /// This command opens the page of affected provinces.
        /// </summary>

        private Command showProvinceAffectCommand;
        public Command ShowProvinceAffectCommand
        {
            get
            {
                // Built once on first read; CanExecute reads IsBusy.
                return showProvinceAffectCommand ?? (showProvinceAffectCommand = new Command(async () => await ExecuteShowProvinceAffectCommand(), () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Opens the affected provinces page.
        /// </summary>
        /// <returns></returns>
        private async Task ExecuteShowProvinceAffectCommand()
        {
            // IsBusy is true during the push and is cleared in finally even when the push throws.
            IsBusy = true;
            try
            {
                // Pushes onto the master page's detail navigation stack with the list built by
                // loandProvinceAffected.
                await App.Master.Detail.Navigation.PushAsync(new AlertDetailProvincePage(ListProvinceAfectadas));
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private Command shareToFacebookCommand;

        public Command ShareToFacebookCommand
        {
            get { return shareToFacebookCommand ?? (shareToFacebookCommand = new Command(async () => await ExecuteShareToFacebookCommand(), () => { return !IsBusy; })); }
        }

        private async Task ExecuteShareToFacebookCommand()
        {
            AppCommonData.response_code = "";

            var Sharing = CrossShare.Current;

            // Shares the alert message with a fixed invitation sentence appended, plus the event
            // image url that FillDetailById set.
            await Sharing.Share(new ShareMessage
            {
                Text = Description + "  Sigue las alertas del MIRATIX descargando el App: AlertaMIRATIX para iOS y Android.",
                Url = ImageUrlEvent
            }, new ShareOptions
            {
                ChooserTitle = "bueno"
            });
        }


        private Command gotoEventGenere;

        public Command GotoEventGenere
        {
            get { return gotoEventGenere ?? (gotoEventGenere=new Command(async () => await ExecuteGotoEventGenere(),()=> { return !IsBusy; })); }
        }

        private async Task ExecuteGotoEventGenere()
        {
            try
            {
                // Opens the detail of the alert's event by its id; any failure, including an alert
                // not yet loaded, is dropped silently.
                await navigationServices.NavigationToEventDetail(alert.Event.Id);
            }
            catch (Exception ex)
            {
                return;
            }
        }

        #endregion commads

        #region Properties

        private Color colorAlert;
        public Color ColorAlert
        {
            get { return colorAlert; }
            set
            {
                colorAlert = value;
                RaisePropertyChanged("ColorAlert");
            }
        }

        private string eventGenerator;
        public string EventGenerator
        {
            get { return eventGenerator; }
            set
            {
                eventGenerator = value;
                RaisePropertyChanged("EventGenerator");
            }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                RaisePropertyChanged("Description");
            }
        }

        private string fechaAlert;
        public string FechaAlert
        {
            get { return fechaAlert; }
            set
            {
                fechaAlert = value;
                RaisePropertyChanged("FechaAlert");
            }
        }

        private string dateOcurrence;
        public string DateOcurrence
        {
            get { return dateOcurrence; }
            set
            {
                dateOcurrence = value;
                RaisePropertyChanged("DateOcurrence");
            }
        }

        private string provincia;
        public string Provincia
        {
            get { return provincia; }
            set
            {
                provincia = value;
                RaisePropertyChanged("Provincia");
            }
        }

        /// <summary>
        /// Same url as ImageUrlEvent, but set by loandProvinceAffected after its province loop, so
        /// a failure inside that loop leaves it unset.
        /// </summary>
        private string imagesource;
        public string Imagesource
        {
            get { return imagesource; }
            set
            {
                imagesource = value;
                RaisePropertyChanged("Imagesource");
            }
        }

        private string nivelUbicacion;
        public string NivelUbicacion
        {
            get { return nivelUbicacion; }
            set
            {
                nivelUbicacion = value;
                RaisePropertyChanged("NivelUbicacion");
            }
        }

        private string nameAlert;
        public string NameAlert
        {
            get { return nameAlert; }
            set
            {
                nameAlert = value;
                RaisePropertyChanged("NameAlert");
            }
        }

        private int id;
       

        /// <summary>
        /// Icon file name that setIconForAlert picks from the event name.
        /// </summary>
        private string eventAlertIcon;
        public string EventAlertIcon
        {
            get { return eventAlertIcon; }
            set
            {
                eventAlertIcon = value;
                RaisePropertyChanged("EventAlertIcon");
            }
        }

        
        /// <summary>
        /// API base url followed by the alert's image path; also used as the url when sharing.
        /// </summary>
        private string imageUrlEvent;
        public string ImageUrlEvent
        {
            get { return imageUrlEvent; }
            set
            {
                imageUrlEvent = value;
                RaisePropertyChanged("ImageUrlEvent");
            }
        }

       

        /// <summary>
        /// FillDetailById is async void, so this try only catches what it throws before its first
        /// await; later failures are reported by FillDetailById, and IsBusy is cleared before the
        /// data arrives.
        /// </summary>
        public AlertDetailPageViewModel(Page page, int id) : base(page)
        {

             // IsBusy is set before the fill starts and cleared in the finally below.
             Title = "Detalle alerta";
            miratixApiClient = new MiratixApiClient();
            
            IsBusy = true;
            try
            {


                FillDetailById(id);
            }
            catch (Exception ex)
            {
                page.DisplayAlert("Error", ex.Message, "ok");
            }
            finally
            {
                IsBusy = false;
            }


            
            // FillDetailById does not touch navigationServices, so creating it after the fill
            // starts does not affect the load.
            navigationServices = new NavigationServices();

        }

        /// <summary>
        /// Recommendations whose event type id matches the alert's event type, or a single
        /// placeholder row when none match.
        /// </summary>
        private ObservableCollection<Recommendations> recommendationses;

        public ObservableCollection<Recommendations> Recommendationses
        {
            get { return recommendationses; }
            set
            {
                recommendationses = value;
                RaisePropertyChanged("Recommendationses");
            }
        }

        private RelayCommand<object> navigationInsideDetail;

        public RelayCommand<object> NavigateToDetailPage
        {
            get
            {
                return navigationInsideDetail ?? (navigationInsideDetail = new RelayCommand<object>(ExecuteCommand));
            }
        }

        private async void ExecuteCommand(object obj)
        {
            try
            {
                // An argument of another type throws InvalidCastException, and a null one throws
                // on title; both end in the error message below.
                var recommendations = (Recommendations)obj;

                // Matches the placeholder entry added when an alert has no recommendations, so
                // tapping it does nothing; a recommendation with no title still opens.
                if (recommendations.title?.Contains("No existen recomendaciones") == true)
                {
                    return;
                }
                else
                {
                    // Navigates using the "Recommen" key and the recommendation's id.
                    await navigationServices.NavigateFromHomeToDetail("Recommen", recommendations.id);
                }
            }
            catch (Exception)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
        }

        public Command GoToFilterPage
        {
            get;
        }

        /// <summary>
        /// Exact, case-sensitive match: "Rojo" falls to the default black, unlike
        /// GetCorrectImageForAlertLevel, which lowercases and trims first.
        /// </summary>
        private void SetColorAlert(string levelcolor)
        {
            switch (levelcolor)
            {
                case "verde":
                    ColorAlert = Color.GreenYellow;
                    break;
                case "rojo":
                    ColorAlert = Color.Red;
                    break;
                case "amarillo":
                    ColorAlert = Color.Yellow;
                    break;
                default:
                    ColorAlert = Color.Black;
                    break;

            }
        }


        private ObservableCollection<alert_provinces> alertProvinceses;
        public ObservableCollection<alert_provinces> ListProvinceAfectadas
        {
            get { return alertProvinceses; }
            set
            {
                alertProvinceses = value;
                RaisePropertyChanged("ListProvinceAfectadas");
            }
        }


        /// <summary>
        /// Any error stops the rest of the fill with a message, so later properties keep their
        /// previous values.
        /// </summary>
        public async void FillDetailById(int id)
        {
            try
            {
                // Awaited before any property is set, so a failed fetch leaves every field
                // unchanged and shows the connection message.
                alert = await miratixApiClient.GetAlert(id);

                ImageUrlEvent = AppCommonData.UrlMiratixApi + alert.Image;
                  
                EventGenerator = alert.Event.Name;

                EventAlertIcon = setIconForAlert(EventGenerator);

                // Keeps only the date part and formats it with es-ES, whose day and month names
                // are lowercase.
                var FechaInicio = alert.AlertDate.Date.ToString("dddd dd MMMM  yyyy", new CultureInfo("es-ES"));

                if (!string.IsNullOrWhiteSpace(FechaInicio))
                {
                    // Upper-cases only the first character: "lunes ..." becomes "Lunes ...", and
                    // the rest stays as formatted.
                    FechaAlert = FechaInicio[0].ToString().ToUpper() + FechaInicio.Substring(1);
                }

                Description = alert.message;
                NameAlert = alert.Event.Name;

                // Both loaders are async void and not awaited. The fill finishes while they run,
                // and their errors are swallowed inside them rather than reaching this catch.
                loandProvinceAffected(alert);
                loandRecomendation(alert);

               


            }
            catch (Exception ex)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al conectarse al servidor");
            }
        }

        /// <summary>
        /// Exact name match. Huracán and Ciclón share an icon, as do Tsunami and Deslizamiento de
        /// tierra; any other name, null included, gets the hurricane icon.
        /// </summary>
        private string setIconForAlert(string S)
        {
            switch (S)
            {
                case "Huracán":
                    return  "ic_huracan.png";
                   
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

        private async void loandRecomendation(AlertModel alertModel)
        {
            // A new collection is set before the request, so a reused page does not keep the
            // previous alert's recommendations.
            Recommendationses = new ObservableCollection<Recommendations>();
            
            try
            {
                // Fetches all recommendations and filters them on the client.
                var allRecommendationsResponse =await miratixApiClient.GetRecommendations();




                foreach (var item in allRecommendationsResponse)
                {
                    // Compares each recommendation's event_type.Id with the event's event_type_id.
                    // A recommendation without event_type throws, and the empty catch keeps the
                    // matches added so far, with no placeholder.
                    if (item.event_type.Id==alertModel.Event.event_type_id)
                    {
                        Recommendationses.Add(item);
                    }
                }

                if (Recommendationses.Count == 0)
                {
                    // This placeholder title is the one ExecuteCommand recognises and ignores.
                    Recommendationses.Add(new Recommendations { title = "No existen recomendaciones" });
                }
            }
            catch (Exception ex)
            {
            }



        }




        private async void loandProvinceAffected(AlertModel alertModel)
        {
            ListProvinceAfectadas = new ObservableCollection<alert_provinces>();

            try
            {
                // Province names are fetched one request at a time, so the list fills in the
                // alert's own province order.
                foreach (var alertAffected in alertModel.alert_provinces)
                {
                    // Entries without province_id are skipped, as are those whose lookup fails,
                    // since GetProviceById then returns null.
                    if (alertAffected.province_id != null)
                    {
                        string provinceName = await GetProviceById(Convert.ToInt32(alertAffected.province_id));

                        if (provinceName != null)
                        {
                            alertAffected.NameProvice = provinceName;
                            // Attaches the image for the entry's level; an unknown level gets an
                            // empty file name.
                            alertAffected.ImageAlert = GetCorrectImageForAlertLevel(alertAffected.alert_level);
                            ListProvinceAfectadas.Add(alertAffected);
                        }


                    }



                }
                Imagesource = AppCommonData.UrlMiratixApi + alertModel.Image;
                if (ListProvinceAfectadas.Count == 0 || ListProvinceAfectadas == null)
                {
                    // Placeholder row added when no province qualified, so the affected-provinces
                    // page still has a row to show.
                    ListProvinceAfectadas.Add(new alert_provinces { NameProvice = "No hay provincias afectadas en estos momentos" });
                }



            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Case and surrounding spaces are ignored: " Rojo " gives ic_red_alert.png. A null level
        /// throws on ToLower and the catch returns an empty string.
        /// </summary>
        private string GetCorrectImageForAlertLevel(string levelColor)
        {
            try
            {
                string Level = levelColor.ToLower().Trim();
                switch (Level)
                {
                    case "rojo":
                        Level = "ic_red_alert.png";
                        break;
                    case "verde":
                        Level = "ic_green_alert.png";
                        break;
                    case "amarillo":
                        Level = "ic_yellow_alert.png";
                        break;
                    default:
                        Level = "";
                        break;
                }

                return Level;
            }
            catch (Exception )
            {

                return "";
            }
        }

      

        /// <summary>
        /// Returns the province name, or null when the API returns nothing or the request throws,
        /// so callers only need a null check.
        /// </summary>
        private async Task<string> GetProviceById(int provinceId)
        {
            try
            {
                var result = await miratixApiClient.GetProvince(provinceId);

                if (result != null )
                {
                    return result.Name;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        #endregion Properties
    }
}
