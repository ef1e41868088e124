/*
 * Builds the home screen's feed and weather header for a bound view. Loading starts in the
 * constructor and again from RefreshCommand. loandLastEvets checks connectivity, then asks the API
 * client for the last alert, its event, recommendations and tips, and fills ItemsHome with at most
 * one entry of each kind, in that order. Tapping an entry runs NavigationTo, which passes the
 * entry's OriginPage and id to the navigation service. IsBusy and IsVisible are shared flags that
 * each load sets when it starts and resets in finally, and failures are shown through the dialog
 * service.
 */
using ZenlaDor.Models;
using ZenlaDor.Services;
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Linq;
using FFImageLoading.Forms;
using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZenlaDor.ViewModels
{
    public class HomePageViewModel : BaseViewModel
    {
        /// <summary>
        /// The constructor creates these services once, and every command and load in the class
        /// uses them.
        /// </summary>
        NavigationServices navigationServices;
        MiratixApiClient miratixApiClient;
        DialogService dialogService;
        Command refreshCommand;
        public Command RefreshCommand
        {
            get
            {
                // Created on first read and reused afterwards, so every binding gets the same
                // command instance.
                return refreshCommand ?? (refreshCommand = new Command(ExecuteRefreshCommand));
            }
        }
        async void ExecuteRefreshCommand()
        {
            // IsBusy is set back to false in finally once loandLastEvets has finished loading.
            IsBusy = true;
            // Swapping in an empty collection clears the view at once, before any request returns.
            ItemsHome = new ObservableCollection<HomeTestModel>();
            try
            {
                await loandLastEvets();
            }
            catch (Exception e)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
        public HomePageViewModel(Page page) : base(page)
        {
            Title = "";
            navigationServices = new NavigationServices();
            miratixApiClient = new MiratixApiClient();
            dialogService = new DialogService();
            // Entries show up later, when ItemsHome raises its change notification.
            loandLastEvets();
        }
       /// <summary>
       /// These are the backing fields for the weather header. Assign through the properties below:
       /// writing a field directly raises no change notification, so the view keeps its old text.
       /// </summary>
       public string tempi;
       public string provinceName;
       public string date;
       public string weatherDescription;
        public string Tempi
        {
            get { return tempi; }
            set
            {
                tempi = value;
                RaisePropertyChanged("Tempi");
            }
        }

        public string ProvinceName
        {
            get { return provinceName; }
            set
            {
                provinceName = value;
                RaisePropertyChanged("ProvinceName");
            }
        }

        public string Date
        {
            get { return date; }
            set
            {
                date = value;
                RaisePropertyChanged("Date");
            }
        }

        public string WeatherDescription
        {
            get { return weatherDescription; }
            set
            {
                weatherDescription = value;
                RaisePropertyChanged("WeatherDescription");
            }
        }
        RelayCommand<object> navigationInsideDetail;


        public RelayCommand<object> NavigationTo
        {
            // Created lazily, like RefreshCommand, and then reused.
            get { return navigationInsideDetail ?? (navigationInsideDetail = new RelayCommand<object>(ExecuteCommand)); }
        }
        private async void ExecuteCommand(object obj)
        {
            try
            {
                // The parameter must be a HomeTestModel. Anything else throws
                // InvalidCastException, and a null makes the next line throw; both cases, and any
                // failure during navigation, end in the message below.
                HomeTestModel homeModel = (HomeTestModel)obj;
                // Entries built in loandLastEvets carry OriginPage "Alert", "Event", "Recommen" or
                // "Tips". The placeholder entry leaves OriginPage unset and id at its default.
                await navigationServices.NavigateFromHomeToDetail(homeModel.OriginPage, homeModel.id);
            }
            catch (Exception e)
            {
                await dialogService.ShowMessage("Message", "Inconveniente al cargar la informacion intentelo de nuevo.");
                return;
            }

        }


        ObservableCollection<HomeTestModel> itemsHome;

        public ObservableCollection<HomeTestModel> ItemsHome
        {
            get { return itemsHome; }
            set
            {
                itemsHome = value;
                RaisePropertyChanged("ItemsHome");
            }
        }

        /// <summary>
        /// The constructor does not await this, so it returns before any data arrives; RefreshCommand
        /// awaits it.
        /// </summary>
        private async Task loandLastEvets()
        {
            IsBusy = true;
            IsVisible = false;
            // Each load gets a fresh collection, so the view rebinds through the ItemsHome
            // notification instead of keeping earlier entries.
            ItemsHome = new ObservableCollection<HomeTestModel>();
            ItemsHome.Clear();

            // This value is replaced by the first tip when the tip list has entries.
            Tips tips = new Tips();

            try
            {
                // With no connection nothing is requested. The return still passes through
                // finally, so the busy flag clears and the empty content becomes visible.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await dialogService.ShowMessage("Message", "No hay internet verifique su conexion");
                    return;
                }

                // The four requests run one after another; with no alert the event is not looked up,
                // while an alert with a null _event lands in the NullReferenceException handler.
                Rootobject lastAlert = await miratixApiClient.GetLastAlert();
                EventModel eventByAlert = lastAlert == null ? null : await miratixApiClient.GetEvent(lastAlert._event.id);
                ObservableCollection<Recommendations> recomendation = await miratixApiClient.GetRecommendations();
                ObservableCollection<Tips> listTip = await miratixApiClient.GetTips();


                // Entries are added only for the results that exist, so the feed can hold anywhere
                // from none to four items.
                if (lastAlert != null)
                {
                    ItemsHome.Add(new HomeTestModel()
                    {

                        Description = setLenghtMessage(lastAlert.message),
                        Imagep = "ic_alert.png",
                        Titleimage = "Alerta: " + setLenghtTitle(lastAlert._event.name),
                        id = lastAlert.id,
                        OriginPage = "Alert"
                    });
                }



                if (eventByAlert != null)
                {
                    ItemsHome.Add(new HomeTestModel()
                    {

                        Description = setLenghtMessage(eventByAlert.Description),
                        Imagep = "ic_events.png",
                        Titleimage = "Evento: " + setLenghtTitle(eventByAlert.Name),
                        id = eventByAlert.Id,
                        OriginPage = "Event"
                    });
                }


                if(recomendation != null)
                {
                    // j caps recommendations at one. Only the first recommendation whose event
                    // type Id matches the event's type is added. For example, with types 2, 5, 5
                    // and event type 5, only the second is added. With no event, none are added.
                    int j = 0;
                    foreach (Recommendations rec in recomendation)
                    {
                        if (eventByAlert != null)
                        {
                            if (eventByAlert.EventTypes.Id == rec.event_type.Id && j == 0)
                            {
                                j++;
                                ItemsHome.Add(new HomeTestModel()
                                {
                                    Description = setLenghtMessage(rec.event_type.Name),
                                    Imagep = "ic_recommendation.png",
                                    Titleimage = "Recomendaciones: " + setLenghtTitle(rec.title),
                                    id = rec.id,
                                    OriginPage = "Recommen"
                                });


                            }
                        }
                    }

                }

                // An empty tip list adds no tip entry.
                if (listTip != null && listTip.Count > 0)
                {
                    // The Count check above means FirstOrDefault here always returns the first
                    // element of a non-empty list.
                    tips = listTip.FirstOrDefault();
                    ItemsHome.Add(new HomeTestModel()
                    {
                        Description = setLenghtMessage(tips.description).Trim(),
                        Imagep = "ic_tips_information.png",
                        Titleimage = "Tips: " + setLenghtTitle(tips.name),
                        id = tips.id,
                        OriginPage = "Tips"
                    });
                }
            }
            catch (NullReferenceException e)
            {
                // Any null along the way (the alert's event, the event's EventTypes, or a
                // recommendation's event_type) adds a single placeholder entry after those already
                // added.
                ItemsHome.Add(new HomeTestModel
                {
                    Description = "No hay Eventos de inicio",
                    Titleimage = "No hay",
                    Imagep = "ic_error.png",
                });
            }
            catch (Exception e)
            {
                // Other failures (for example network errors from the API client) end the load
                // with a message; IsBusy and IsVisible are still reset by finally.
                await dialogService.ShowMessage("Message", "Inconveniente al cargar la informacion intentelo de nuevo.");
                return;
            }
            finally
            {
                // These flags are reset on every path, including the early return for no
                // connection and the handled exceptions.
                IsBusy = false;
                IsVisible = true;
            }
        }

      

        /// <summary>
        /// Fills the weather header for the province in AppCommonData.id_province_user, with the
        /// same busy and visible handling as the event load.
        /// </summary>
        private async void SetHomeWeatherDataByIdProvice()
        {

            IsBusy = true;
            IsVisible = false;

            try
            {
                WeatherModel w = await miratixApiClient.GetWeatherByProvince(AppCommonData.id_province_user);
                // A null response or province throws NullReferenceException, which the generic
                // handler below reports as a missing province.
                ProvinceName = w.province.Name;
                // The whole degrees before the decimal point, so "27.4" gives "27°" and "5.3" "5°"; a
                // non-numeric string throws FormatException.
                Tempi = Convert.ToInt32(w.tempi.Split('.')[0]) + "°";
                WeatherDescription = w.description;
                // Formats the date in Spanish with full day and month names: day name, two-digit
                // day, month name, then year. es-ES gives these names in lowercase.
                var dateString = w.weather_date.Date.ToString("dddd dd MMMM  yyyy", new CultureInfo("es-ES"));

                if (!string.IsNullOrWhiteSpace(dateString))
                    Date = dateString[0].ToString().ToUpper() + dateString.Substring(1);

            }
            catch (FormatException e)
            {
                // Reached when the temperature text is not numeric. The header fields set before
                // the failure keep their new values.
                await dialogService.ShowMessage("Message", "Inconveniente al con el formato ");
            }
            catch (Exception e)
            {
                await dialogService.ShowMessage("Message", "Actualize su cuenta y agrege su provincia");
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;

            }
        } 

    }
}
