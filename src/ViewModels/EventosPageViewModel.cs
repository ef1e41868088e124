/*
 * Drives the events home page: it loads the latest events from the API client into ItemsHome with
 * an icon and a shortened description each, and it offers commands to refresh, open the history
 * page, open the master menu and open an event's detail. The load runs once from the constructor
 * without being awaited and again on each refresh. It first checks connectivity, then fills a
 * fresh collection, and it always resets IsBusy and IsVisible in a finally block. Unlike the
 * history pages, this page maps icons from the event type name already present on each event, so
 * it makes no extra API call per item.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using ZenlaDor.Services;
using ZenlaDor.Models;
using Plugin.Connectivity;
using System.Collections.ObjectModel;


namespace ZenlaDor.ViewModels
{
    public class EventosPageViewModel : BaseViewModel
    {
          NavigationServices navigationServices;
         MiratixApiClient miratixApiClient;
         DialogService dialogService;
        Command refreshCommand;
        Command gotoHytoryPage;
        string segmenTake;
        bool isVisible;
        Command goToFilterPage;
        Command showMasterPage;

        RelayCommand<object> navigationInsideDetail;

        ObservableCollection<EventModel> itemsHome;
        string imageEvent;

        public EventosPageViewModel(Page page) : base(page)
        {
            Title = "Eventos";
            navigationServices = new NavigationServices();
            miratixApiClient = new MiratixApiClient();
            dialogService = new DialogService();
            IsVisible = true;
           
          // Its exceptions are caught inside lonData itself, so the unobserved task does not lose
          // errors silently; they surface as a dialog.
          lonData();
            }

        public Command RefreshCommand
        {
            get
            {
                // No can-execute predicate, so a pull-to-refresh can start while a load is still
                // running. Each load then replaces ItemsHome with its own new collection.
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }

        async Task ExecuteRefreshCommand()
        {
            
            IsBusy = true;
            try
            {
                
                
                // lonData sets IsBusy false in its own finally, and this method sets it false
                // again afterward.
                await lonData();
               
                
            }
            catch (Exception e)
            {
                
            }
            finally
            {
                IsBusy = false;
            }
        }

         public Command GotoHytoryPage
        {
            get
            {
                // The lazily created command is stored in the goToFilterPage field, so that field
                // holds it across reads.
                return goToFilterPage??(goToFilterPage = new Command(async () => await ExecuteGotoHytoryPageCommand()));
            }
        }

        async Task ExecuteGotoHytoryPageCommand()
        {
           
            try {
                // Navigation failures are swallowed without any message to the user.
                await navigationServices.NavigationToHistoryPage();
            } catch (Exception e)
            {
                
            }
        }

        public string SegmenTake {
            get{ return segmenTake; }
            set{ segmenTake = value; RaisePropertyChanged("SegmenTake");}
        }

         public bool IsVisible {
            get { return isVisible; }
            set { isVisible = value; RaisePropertyChanged("IsVisible"); }
        }

          public Command ShowMasterPage
        {
            get
            {
                // Blocked while IsBusy is true; like the other predicates here, it is only
                // re-evaluated when the control asks.
                return showMasterPage ?? (showMasterPage = new Command(ExecuteShowMasterPage, () => !IsBusy));
            }
        }

        void ExecuteShowMasterPage()
        {
            App.Master.IsPresented = true;
        }

        /// <summary>
        /// obj must be an EventModel; a wrong type or null throws inside the try and shows a
        /// message.
        /// </summary>
        async void ExecuteNavigationToCommand(Object obj)
        {
            try
            {
                var t = (EventModel)obj;
                await navigationServices.NavigationToEventDetail(t.Id);
               
            }
            catch (Exception e)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
        }

        public RelayCommand<Object> NavigationTo
        {
            get
            {
                return navigationInsideDetail ?? (navigationInsideDetail = new RelayCommand<object>(ExecuteNavigationToCommand));
            }
        }



          public ObservableCollection<EventModel> ItemsHome  {
            get{ return itemsHome; }
            set{ itemsHome = value; RaisePropertyChanged("ItemsHome");}
        }

       /// <summary>
       /// The constructor does not await it; ExecuteRefreshCommand awaits it, so its IsBusy reset
       /// runs after this load finishes.
       /// </summary>
       async Task lonData()
        {

            // A new collection on every load, so a refresh never duplicates earlier items.
            ItemsHome = new ObservableCollection<EventModel>();
            IsVisible = false;
            IsBusy = true;
            try {
                
                // This return sits inside the try, so the finally still runs and restores IsBusy
                // and IsVisible after the offline message.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await dialogService.ShowMessage("Internet", "Revise su Conexion a internet... e intente denuevo");
                    return;
                }

                var events = await miratixApiClient.GetLastFiveEvents();

                // A null result adds one placeholder row. An empty list adds nothing, which leaves
                // the page blank.
                if (events != null)
                {
                    foreach (var item in events)
                    {
                        // Reads EventTypes.Name, so an event without EventTypes throws here and
                        // the catch ends the loop with the items added so far, with a message.
                        item.ImageEvent = SetImageEvent(item.EventTypes.Name);
                        // The description is replaced in place by the shortened text from
                        // setLenghtMessage before the item is shown.
                        item.Description = setLenghtMessage(item.Description);
                        ItemsHome.Add(item);
                     
                      
                     
                }
                  
                  
                } else
                {
                    ItemsHome.Add(new EventModel() { Description = "No hay eventos..." });
                }
               
            }catch (Exception e)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            } finally {
                IsBusy = false;
                IsVisible = true;
            }
        }

        public string ImageEvent  {
                get{ return imageEvent; }
                set{ imageEvent = value; RaisePropertyChanged("ImageEvent");}
            }

            /// <summary>
            /// Same name-to-icon table as the history pages, but keyed directly on the name string.
            /// A null or unlisted name returns the hurricane icon.
            /// </summary>
            string SetImageEvent(string eventName)
            {
                switch (eventName)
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

        /// <summary>
        /// Seven event kinds, with names that differ in spelling from the strings matched in
        /// SetImageEvent.
        /// </summary>
        enum EventType
        { 
            Huracam,
            Ciclon,
            Tornado,
            Tsunami,
            Terremoto,
            IncendioForestal,
            Inundacion,
           
        }
        }
}
