/*
 * Backs a page that searches alert history by date range and province and shows one icon per
 * alert. FilterEventsCommand builds a query string from DateFrom, DateTo and SelectText, sends it
 * to the API client, deserializes the JSON reply into AlertFilter and looks up each alert's event
 * type to pick its image. When both dates equal today, the date range is left out of the query. A
 * province name is first turned into a numeric id by a separate lookup. IsBusy and IsVisible are
 * lowered while a search runs and restored in a finally block, and NavigationTo opens the detail
 * page for a tapped alert.
 */
using System;
using System.Collections.ObjectModel;
using ZenlaDor.Models;
using ZenlaDor.Services;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    public class AlertHistoryPageViewModel : BaseViewModel
    {

        #region - Operador Xpath -
        /// <summary>
        /// Query-operator suffixes and separators in the q[field_operator] style; the filter
        /// strings below spell their operators out inline rather than building them from these.
        /// </summary>
        const string EQ = "eq";// equals igual
        const string IT = "lt";//less than menor que
        const string GT = "gt";//greater than mayor que
        const string CONT = "cont";//conatins contiene
        const string START = "start";//Comienza con
        const string END = "end";//Termina con
        const string AND = "&q";
        const string FIND = "?q";

        #endregion


        MiratixApiClient miratixApiClient;
        NavigationServices navigationServices;
        DialogService dialogService = new DialogService();
       

        RelayCommand<Object> navigationTo;

        string selectText;
        DateTime dateFrom;
        DateTime dateTo;
        bool isVisible;
        ObservableCollection<AlertModel> alertFilter;



        Command filterEventsCommand;

        /// <summary>
        /// Both dates start at today, which ExecutefilterEventsCommand reads as "no date range
        /// chosen" until the user changes one of them.
        /// </summary>
        public AlertHistoryPageViewModel(Page page) : base(page)
        {
            Title = "Historial de alertas";
            miratixApiClient = new MiratixApiClient();
            navigationServices = new NavigationServices();
            IsVisible = true;

            DateTo = DateTime.Now.Date;
            DateFrom = DateTime.Now.Date;
        }



        public RelayCommand<Object> NavigationTo
        {
            get
            {
                // Created on first read and then reused, so every binding shares one command
                // instance.
                return navigationTo ?? (navigationTo = new RelayCommand<object>(ExecuteNavigationToCommand));
            }
        }

        async void ExecuteNavigationToCommand(Object obj)
        {

            try
            {
                // The tapped item must be an AlertModel; another type or null throws here, and the
                // catch shows the generic message instead of navigating.
                var t = (AlertModel)obj;
                await navigationServices.NavigationToAlertDetailPage(t.Id);
            }
            catch (Exception e)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
        }

        public string SelectText {
            get{ return selectText; }
            set{ selectText = value; RaisePropertyChanged("SelectText");}
        }

        public DateTime DateFrom  {
            get{ return dateFrom; }
            set{ dateFrom = value; RaisePropertyChanged("DateFrom");}
        }

        public DateTime DateTo  {
            get{ return dateTo; }
            set{ dateTo = value; RaisePropertyChanged("DateTo");}
        }

        public bool IsVisible {
            get{ return isVisible; }
            set{ isVisible = value; RaisePropertyChanged("IsVisible");}
        }

        public ObservableCollection<AlertModel>  AlertFilter
        {
            get{ return alertFilter; }
            set{ alertFilter = value; RaisePropertyChanged("AlertFilter");}
        }

        public Command FilterEventsCommand  {
            // The can-execute predicate blocks a new search while IsBusy is true, but it is only
            // evaluated when the bound control queries it.
            get{ return filterEventsCommand ?? (filterEventsCommand = new Command(async() => await ExecutefilterEventsCommand(), () => !IsBusy));}
        }

        async Task ExecutefilterEventsCommand()
        {
            // A new collection is assigned on each run, so results from the previous search are
            // dropped before the request is made.
            AlertFilter = new ObservableCollection<AlertModel>();
            IsBusy = true;
            IsVisible = false;

            try
            {
                // Today on both pickers means no range. For example, moving only DateFrom back a
                // week makes this true, and the query then covers that week through today.
                if (DateFrom.Date != DateTime.Now.Date || DateTo.Date != DateTime.Now.Date)
                {

                    if (!string.IsNullOrWhiteSpace(SelectText))
                    {
                        // Date-and-province query. The format "yyyy-M-d" writes month and day
                        // without leading zeros, so the 7th of March renders as year-3-7. The
                        // province id comes from GetProviceIdByName and is 0 when that lookup
                        // fails.
                        string containerMixreq = "[alert_date_gteq]=" + DateFrom.Date.ToString("yyyy-M-d") + "&q[alert_date_lteq]=" + DateTo.Date.ToString("yyyy-M-d") + "&q[alert_provinces_province_id_eq]="+ await GetProviceIdByName(SelectText);

                        // The built string begins at the bracketed key, and the path argument ends
                        // with "?q", so the two parts read as q[...]=...&q[...]=... parameters.
                        var filerEvents = await miratixApiClient.GetFilterManual("/alerts?q", containerMixreq.Trim());


                        // An empty reply or an empty JSON array produces one placeholder row whose
                        // event name carries the "no records" text, so the list is never blank
                        // after a search.
                        if (string.IsNullOrEmpty(filerEvents) || filerEvents == "[]")
                        {

                            AlertFilter.Add(new AlertModel() { Event = new EventModel { Name = "No se encontraron registros." } });
                        }
                        else
                        {


                            var routes = JsonConvert.DeserializeObject<ObservableCollection<AlertModel>>(filerEvents);

                            foreach (var eventFilther in routes)

                            {

                                // Each alert costs one more API call for its event type, made one
                                // after another. An alert whose Event is null throws here, and the
                                // catch leaves the alerts added so far in the list.
                                eventFilther.ImageEvent = await SetImageEvent(eventFilther.Event.event_type_id);
                                AlertFilter.Add(eventFilther);
                            }
                        }

                    }
                    else
                    {
                        // Date-only query, used when a range is set but no province is chosen.
                        string containerq = "[alert_date_gteq]=" + DateFrom.Date.ToString("yyyy-M-d") + "&q[alert_date_lteq]=" + DateTo.Date.ToString("yyyy-M-d");

                        var filerEvents = await miratixApiClient.GetFilterManual("/alerts?q", containerq.Trim());


                        if (string.IsNullOrEmpty(filerEvents) || filerEvents == "[]")
                        {

                            AlertFilter.Add(new AlertModel() { Event = new EventModel { Name = "No se encontraron registros." } });
                        }
                        else
                        {


                            var routes = JsonConvert.DeserializeObject<ObservableCollection<AlertModel>>(filerEvents);

                            foreach (var eventFilther in routes)

                            {

                                eventFilther.ImageEvent = await SetImageEvent(eventFilther.Event.event_type_id);
                                AlertFilter.Add(eventFilther);
                            }
                        }

                    }



                }
                else {



                    // With no date range and no province chosen there is no else branch, so the
                    // list simply stays empty.
                    if (!string.IsNullOrWhiteSpace(SelectText))
                    {
                        // Province-only query, with no date keys in the string.
                        string containerMix = "[alert_provinces_province_id_eq]=" + await GetProviceIdByName(SelectText);

                        var filerEvents = await miratixApiClient.GetFilterManual("/alerts?q", containerMix.Trim());


                        if (string.IsNullOrEmpty(filerEvents) || filerEvents == "[]")
                        {

                            AlertFilter.Add(new AlertModel() { Event = new EventModel { Name = "No se encontraron registros." } });
                        }
                        else
                        {


                            var routes = JsonConvert.DeserializeObject<ObservableCollection<AlertModel>>(filerEvents);

                            foreach (var eventFilther in routes)

                            {

                                eventFilther.ImageEvent = await SetImageEvent(eventFilther.Event.event_type_id);
                                AlertFilter.Add(eventFilther);
                            }
                        }
                    }

                }


            }catch (Exception e)
            {
                // Any failure, including a deserialization error or a null event, ends up here.
                // Rows already added stay visible.
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            } finally {

                // Runs on success and on failure, so the list is always shown again and the
                // command is always re-enabled.
                IsVisible = true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Resolves a province name to its id by reading "id" from the first element of the JSON
        /// array the client returns. A null reply gives 0. An empty array, a non-array reply or any
        /// thrown exception is swallowed and also gives 0.
        /// </summary>
        async Task<int> GetProviceIdByName(string s)
        {
            int provinceId = 0;
            try
            {
                string result = await miratixApiClient.GetProviceByName(s);
                if (result != null)
                {
                   provinceId = ((JArray)JsonConvert.DeserializeObject(result))[0].Value<int>("id");
                }
               

            }
            catch (Exception e)
            {

            }

            return provinceId;
        }

        /// <summary>
        /// Fetches the event type by id, then maps its Name to an icon file. Some names share an
        /// icon, such as Ciclón with Huracán and Deslizamiento de tierra with Tsunami, and any
        /// unlisted name falls back to the hurricane icon. A null eventType throws, which the
        /// caller's catch handles.
        /// </summary>
        async Task<string> SetImageEvent(int eventtypeId)
        {
            var eventType = await miratixApiClient.GetEventType("", eventtypeId);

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
        
    }
}
