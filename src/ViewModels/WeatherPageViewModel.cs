/*
 * Builds the state for a weather page by fetching a list of weather records and the weather for
 * the user's province from an API client, then exposing the results as bindable strings and
 * observable collections. Each property setter stores its value and raises a change notification
 * under the property's name, so bound views refresh. Loading is started from the constructor
 * without being awaited, so the properties fill in after construction, and IsBusy stays true while
 * the requests run. A command opens the master pane through App.Master.
 */
using System;
using ZenlaDor.ViewModels;
using ZenlaDor.Views;
using System.Globalization;
using FreshMvvm;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using ZenlaDor.Models;
using ZenlaDor.Services;

namespace ZenlaDor.ViewModels
{
    public class WeatherPageViewModel : BaseViewModel
    {
        MiratixApiClient miratixApiClient;
        DialogService dialogService;
        private ObservableCollection<WeatherTestModel> itemsWeekends;
        private string date;
        private string description;
        private string nameProvince;
        private string humid;
        private string levelPressure;
        private string temperatura;

        public WeatherPageViewModel(Page page) : base(page)
        {
            Title = "Estado del tiempo";
            miratixApiClient = new MiratixApiClient();
            dialogService = new DialogService();
            // LoadWeathers is async void and not awaited, so the constructor continues at its
            // first await; its exceptions are handled inside the method.
            LoadWeathers();
            // ShowMasterPage is a get-only auto-property, so the constructor is the only place it
            // can be assigned.
            ShowMasterPage = new Command(ExecuteCommand);
        }

        public ObservableCollection<WeatherTestModel> ItemsWeekends
        {
            get
            {
                return itemsWeekends;
            }

            set
            {
                itemsWeekends = value;
                RaisePropertyChanged("ItemsWeekends");
            }
        }

        /// <summary>
        /// Replaces ItemsWeekends with a new collection of seven fixed day entries, each paired
        /// with an image file name. Assigning through the property notifies the view, and each
        /// later Add is reported by the collection's own events.
        /// </summary>
        private void LoadWeeks()
        {
            ItemsWeekends = new ObservableCollection<WeatherTestModel>();
            ItemsWeekends.Add(new WeatherTestModel { DayText = "Savado", ImageWeather = "ic_weather_yellow.png"});
            ItemsWeekends.Add(new WeatherTestModel { DayText = "Lunes", ImageWeather = "ic_weather_cloudy.png" });
            ItemsWeekends.Add(new WeatherTestModel { DayText = "Viernes", ImageWeather = "ic_raining_whiteline.png" });
            ItemsWeekends.Add(new WeatherTestModel { DayText = "Jueves", ImageWeather = "ic_raining_whiteline.png" });
             ItemsWeekends.Add(new WeatherTestModel { DayText = "Martes", ImageWeather = "ic_weather_yellow.png" });
              ItemsWeekends.Add(new WeatherTestModel { DayText = "Miercoles", ImageWeather = "ic_raining_whiteline.png" });
               ItemsWeekends.Add(new WeatherTestModel { DayText = "Domingo", ImageWeather = "ic_raining_whiteline.png" });
        }


        public string Date
        {
            get
            {
                return this.date;
            }
            set
            {
                date = value;
                RaisePropertyChanged("Date");
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                description = value;
                RaisePropertyChanged("Description");
            }
        }

        public string NameProvince
        {
            get
            {
                return this.nameProvince;
            }
            set
            {
                nameProvince = value;
                RaisePropertyChanged("NameProvince");
            }
        }

        public string Humid
        {
            get
            {
                return this.humid;
            }
            set
            {
                humid = value;
                RaisePropertyChanged("Humid");
            }
        }

        public string LevelPressure
        {
            get
            {
                return this.levelPressure;
            }
            set
            {
                levelPressure = value;
                RaisePropertyChanged("LevelPressure");
            }
        }

        public string Temperatura
        {
            get
            {
                return this.temperatura;
            }
            set
            {
                temperatura = value;
                RaisePropertyChanged("Temperatura");
            }
        }



        void ExecuteCommand()
        {
            // Setting IsPresented to true asks App.Master to show its master pane.
            App.Master.IsPresented = true;
        }

        public Command ShowMasterPage
        {
            get;
        }

        public Command OpenPopupPage
        {
            get;
        }

        private ObservableCollection<WeatherModel> itemsWeather;

        public ObservableCollection<WeatherModel> ItemsWeather
        {
            get
            {
                return itemsWeather;
            }
            set
            {
                itemsWeather = value;
                RaisePropertyChanged("ItemsWeather");
            }
        }

        private async void LoadWeathers()
        {
            // A fresh empty collection is bound first, so the view shows an empty list and then
            // each record as it arrives.
            ItemsWeather = new ObservableCollection<WeatherModel>();
            IsBusy = true;

            try
            {
                var weathers = await miratixApiClient.GetWeathers();

                // Items are added to the existing collection one by one, so each raises a
                // collection-changed event instead of replacing the list.
                foreach (var item in weathers)
                {
                    ItemsWeather.Add(item);
                }

                // Fetches the weather for the province stored in AppCommonData.id_province_user.
                var weather = await miratixApiClient.GetWeatherByProvince(AppCommonData.id_province_user);

                if (weather != null)
                {
                    Humid = weather.humi;
                    // The trimmed text is parsed with the invariant culture, so the dot is the
                    // decimal separator on any device; " 24.6 " becomes 24.6 and is shown as "25".
                    // Math.Round uses banker's rounding, so 24.5 gives "24". Non-numeric text
                    // throws and ends up in the catch below.
                    var temp = Convert.ToDouble(weather.tempi.Trim(), CultureInfo.InvariantCulture);
                    Temperatura = (Math.Round(temp, 0)).ToString();
                    NameProvince = weather.province.Name;
                    Description = weather.description;
                    // es-ES gives a Spanish weekday and month name in lower case. The format puts
                    // two spaces before the year.
                    var date = DateTime.Now.Date.ToString("dddd dd MMMM  yyyy", new CultureInfo("es-ES"));

                    // Upper-cases only the first character, turning the lower-case weekday into a
                    // capitalised one.
                    if (!String.IsNullOrWhiteSpace(date))
                        Date = date[0].ToString().ToUpper() + date.Substring(1);
                }
                else {
                    // With no province result, the fallback values fill Humid, Temperatura and
                    // NameProvince, while Description and Date keep whatever they held before.
                    Humid = "0" ;
                    Temperatura = "0" ;
                    NameProvince = "Hay un inconveniente verifique su internet";
                }
            }
            catch (Exception)
            {
                // Any failure in either request or in the parsing shows this dialog, and
                // properties set before the failure keep their new values.
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
            finally
            {
                // Runs on success, on the fallback path and after an exception, so the busy flag
                // is always cleared.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Parses the text as an integer, multiplies by 1.8 and adds 32, so "25" becomes "77". Text
        /// with a decimal part, such as "24.6", fails to parse and the input is returned unchanged.
        /// </summary>
        private string ConverCTOF(string tempi)
        {
            try
            {
                //F = ((9*C) / 5) + 32
                var x = (Convert.ToInt32(tempi) * 1.8) + 32;
                return x.ToString();
            }
            catch (Exception)
            {
                return tempi;
            }
        }
    }
}
