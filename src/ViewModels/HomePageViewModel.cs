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

namespace ZenlaDor.ViewModels
{
    public class HomePageViewModel : BaseViewModel
    {
        NavigationServices navigationServices;
        MiratixApiClient miratixApiClient;
        DialogService dialogService;
        Command refreshCommand;
        public Command RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new Command(ExecuteRefreshCommand));
            }
        }
        void ExecuteRefreshCommand()
        {
            // IsBusy is set back to false in finally as soon as loandLastEvets yields at its first
            // await, not when loading ends.
            IsBusy = true;
            ItemsHome = new ObservableCollection<HomeTestModel>();
            try
            {
                loandLastEvets();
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
            loandLastEvets();
        }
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
            // The parameter must be a HomeTestModel; OriginPage and id choose the detail page.
            get { return navigationInsideDetail ?? (navigationInsideDetail = new RelayCommand<object>(ExecuteCommand)); }
        }
        private async void ExecuteCommand(object obj)
        {
            try
            {
                HomeTestModel homeModel = (HomeTestModel)obj;
                await navigationServices.NavigateFromHomeToDetail(homeModel.OriginPage, homeModel.id);
            }
            catch (Exception e)
            {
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
        /// Async void: callers cannot await this, so the constructor and RefreshCommand return
        /// before any data arrives and the finally block runs later on completion.
        /// </summary>
        private async void loandLastEvets()
        {
            IsBusy = true;
            IsVisible = false;
            ItemsHome = new ObservableCollection<HomeTestModel>();
            ItemsHome.Clear();

            Tips tips = new Tips();

            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await dialogService.ShowMessage("Message", "No hay internet verifique su conexion");
                    return;
                }

                // The four requests run one after another; the event lookup dereferences
                // alertList._event before the null check below, so a null alert or null _event
                // lands in the NullReferenceException handler instead.
                Rootobject alertList = await miratixApiClient.GetLastAlert();
                EventModel eventByAlert = await miratixApiClient.GetEvent(alertList._event.id);
                ObservableCollection<Recommendations> recomendation = await miratixApiClient.GetRecommendations();
                ObservableCollection<Tips> listTip = await miratixApiClient.GetTips();


                if (alertList != null)
                {
                    ItemsHome.Add(new HomeTestModel()
                    {

                        Description = setLenghtMessage(alertList.message),
                        Imagep = "ic_alert.png",
                        Titleimage = "Alerta: " + setLenghtTitle(alertList._event.name),
                        id = alertList.id,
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
                    // j limits the list to one recommendation: the first whose event type id
                    // matches the alerted event's type; later matches are skipped.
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

                if (listTip != null)
                {
                    // FirstOrDefault returns null on an empty list, which then throws on
                    // tips.description and shows the placeholder entry.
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
                // Any null along the way (alert, its event, the event's EventTypes, a
                // recommendation's event_type, or an empty tip list) replaces whatever was built
                // so far with a single placeholder entry after those already added.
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
                // silently; IsBusy and IsVisible are still reset by finally.
                return;
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
            }
        }

      

        private async void SetHomeWeatherDataByIdProvice()
        {

            IsBusy = true;
            IsVisible = false;

            try
            {
                WeatherModel w = await miratixApiClient.GetWeatherByProvince(Convert.ToInt32(AppCommonData.id_province_user));
                ProvinceName = w.province.Name;
                // Remove(2) keeps only the first two characters, so "27.4" gives "27°"; a
                // single-digit string throws ArgumentOutOfRangeException and a non-numeric one
                // FormatException.
                Tempi = Convert.ToInt32(w.tempi.Remove(2)) + "°";
                WeatherDescription = w.description;
                // Spanish long date, e.g. "lunes 05 marzo  2018"; the next step capitalises the
                // first letter to "Lunes ...".
                var dateString = w.weather_date.Date.ToString("dddd dd MMMM  yyyy", new CultureInfo("es-ES"));

                if (!string.IsNullOrWhiteSpace(dateString))
                    Date = dateString[0].ToString().ToUpper() + dateString.Substring(1);

            }
            catch (FormatException e)
            {
                await dialogService.ShowMessage("Message", "Inconveniente al con el formato ");
            }
            catch (Exception e)
            {
                // Reached when the user's province id is missing or not numeric, or the weather
                // response lacks a province.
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
