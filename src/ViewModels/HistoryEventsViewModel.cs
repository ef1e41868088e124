/*
 * Backs a page that searches past events by date range and event type name and shows each with an
 * icon. FilterEventsCommand builds a query string from DateFrom, DateTo and SelectText, calls the
 * API client on the events path, deserializes the JSON reply into EventFilter and looks up each
 * event's type by id to choose its image. Both dates equal to today mean no range. In that case a
 * type name is matched by "contains", while with a range it must match exactly. Visibility and
 * busy flags are lowered during a search and restored in a finally block, and NavigationTo opens a
 * tapped event's detail page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZenlaDor.Models;
using ZenlaDor.Services;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    public class HistoryEventsViewModel : BaseViewModel
    {

#region - Operador Xpath -
        /// <summary>
        /// Operator suffixes and separators for q[field_operator] keys; the query strings below
        /// write their operators out inline.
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
        ObservableCollection<EventModel> eventFilter;
        

        Command filterEventsCommand;

        /// <summary>
        /// Starting both dates at today marks the range as unset for the filter.
        /// </summary>
        public HistoryEventsViewModel(Page page) : base(page)
        {
            Title = "Historial de eventos";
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
                return navigationTo ?? (navigationTo = new RelayCommand<object>(ExecuteNavigationToCommand));
            }
        }

        async void ExecuteNavigationToCommand(Object obj)
        {
           
            try
            {
                // Anything other than an EventModel, including null, throws here and is reported
                // through the catch's generic dialog.
                var t = (EventModel)obj;
                 await navigationServices.NavigationToEventDetail(t.Id);
            }
            catch (Exception e)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
        }

        public string SelectText { get { return selectText; } set { selectText = value; RaisePropertyChanged("SelectText"); 
                                                                    
            } }
        public DateTime DateFrom { get { return dateFrom; } set { dateFrom = value; RaisePropertyChanged("DateFrom"); 
                                                                 
            } }
        
        public DateTime DateTo { get { return dateTo; } set { dateTo = value; RaisePropertyChanged("DateTo"); 
            
            } }

        public bool IsVisible { get { return isVisible; } set { isVisible = value; RaisePropertyChanged("IsVisible");}}

        public ObservableCollection<EventModel> EventFilter
        {
            get { return eventFilter; }
            set { eventFilter = value; RaisePropertyChanged("EventFilter"); }
        }


        /// <summary>
        /// The can-execute predicate reads IsBusy when the bound control queries it, which keeps a
        /// second search from starting mid-run.
        /// </summary>
        public Command FilterEventsCommand
        {
            get
            {
                return filterEventsCommand ?? (filterEventsCommand = new Command(async () => await ExecutefilterEventsCommand(), () => !IsBusy));
            }
        }

        async Task ExecutefilterEventsCommand()
        {
            // A fresh collection per search clears earlier results at once, before the request
            // goes out.
            EventFilter = new ObservableCollection<EventModel>();
            IsBusy = true;
            IsVisible = false;

            try
            {
                // True as soon as either picker is moved off today. For example, a DateFrom three
                // days back with DateTo left at today gives a three-day range ending today.
                if (DateFrom.Date != DateTime.Now.Date || DateTo.Date != DateTime.Now.Date )
                {

                    if (!string.IsNullOrWhiteSpace(SelectText))
                    {
                        // Range plus exact type-name match. The format "yyyy-M-d" drops leading
                        // zeros, so the 5th of January is written as year-1-5. SelectText goes
                        // into the string as typed, with no escaping.
                        string containerMixreq = "[date_ocurrence_gteq]=" + DateFrom.Date.ToString("yyyy-M-d") + "&q[date_ocurrence_lteq]=" + DateTo.Date.ToString("yyyy-M-d") + "&q[event_type_name_eq]=" + SelectText;

                        // The built string starts at the bracketed key, and the path argument ends
                        // in "?q", so together they read as q[...] parameters.
                        var filerEvents = await miratixApiClient.GetFilterManual("/events?q", containerMixreq.Trim());


                        // An empty body or an empty JSON array becomes one row whose Name carries
                        // the "no records" text.
                        if (string.IsNullOrEmpty(filerEvents) || filerEvents == "[]")
                        {

                            EventFilter.Add(new EventModel { Name = "No se encontraron registros." });
                        }
                        else
                        {


                            var routes = JsonConvert.DeserializeObject<ObservableCollection<EventModel>>(filerEvents);

                            foreach (var eventFilther in routes)

                            {
                                // One extra API call per event, made one after another. An event
                                // with null EventTypes throws here, and the catch keeps the rows
                                // added so far.
                                eventFilther.ImageEvent = await SetImageEvent(eventFilther.EventTypes.Id);
                                EventFilter.Add(eventFilther);
                            }
                        }
                    }
                    else
                    {
                        // Range only, used when no type name was chosen.
                        string containerq = "[date_ocurrence_gteq]=" + DateFrom.Date.ToString("yyyy-M-d") + "&q[date_ocurrence_lteq]=" + DateTo.Date.ToString("yyyy-M-d");

                        var filerEvents = await miratixApiClient.GetFilterManual("/events?q", containerq.Trim());


                        if (string.IsNullOrEmpty(filerEvents) || filerEvents == "[]")
                        {

                            EventFilter.Add(new EventModel { Name = "No se encontraron registros." });
                        }
                        else
                        {


                            var routes = JsonConvert.DeserializeObject<ObservableCollection<EventModel>>(filerEvents);

                            foreach (var eventFilther in routes)

                            {
                                eventFilther.ImageEvent = await SetImageEvent(eventFilther.EventTypes.Id);
                                EventFilter.Add(eventFilther);
                            }
                        }

                    }

             
  
                }
                else {
                    

                    if (!string.IsNullOrWhiteSpace(SelectText))
                    {
                        // Without a range the type name uses "cont", so a partial name can match.
                        // The dated queries above use "eq", which needs the exact name.
                        string containerMix = "[event_type_name_cont]=" + SelectText;

                        var filerEvents = await miratixApiClient.GetFilterManual("/events?q", containerMix.Trim());


                        if (string.IsNullOrEmpty(filerEvents) || filerEvents == "[]")
                        {

                            EventFilter.Add(new EventModel { Name = "No se encontraron registros." });
                        }
                        else
                        {


                            var routes = JsonConvert.DeserializeObject<ObservableCollection<EventModel>>(filerEvents);

                            foreach (var eventFilther in routes)

                            {
                                eventFilther.ImageEvent = await SetImageEvent(eventFilther.EventTypes.Id);
                                EventFilter.Add(eventFilther);
                            }
                        }
                    }
                    else {

                        // With neither a range nor a type chosen, no request is made and a single
                        // prompt row asks the user to select something.
                        EventFilter.Add(new EventModel { Name = "Tienes que selecionar algo para poder filtrar"});
                    }

                }


            }catch (Exception e)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            } finally {

                // Reached on every path, so the list reappears and the command is re-enabled even
                // after an error.
                IsVisible = true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Looks up the event type by id, then maps its name to an icon. Unlisted names fall back
        /// to the hurricane icon, and a null lookup result throws into the caller's catch.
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
