using Plugin.Share;
using ZenlaDor.Services;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaDor.Models;

namespace ZenlaDor.ViewModels
{
    class EventDetailPageViewModel : BaseViewModel
    {
        private NavigationServices navigationServices;
        private MiratixApiClient miratixApiClient;
        private DialogService dialogService = new DialogService();
        Command shareCommand;
        string dateOccurre;
        string description;
        string levelName;
        string nameEvent;
        int id;
        string typeEventName;
        string imageEvent;

        #region Constructores
        /// <summary>
        /// Builds the detail from a model already in hand, with no network call. GoToFilterPage
        /// stays null, and DateOccurre keeps the lowercase weekday, such as "lunes 05 marzo, 2018".
        /// </summary>
        public EventDetailPageViewModel(Page page, EventModel eventObj) : base(page)
        {
            Title = "Detalle Del Evento";
            this.navigationServices = new NavigationServices();
            this.miratixApiClient = new MiratixApiClient();
            Description = eventObj.Description;
            // AlertLevel may be null, as the id path also checks.
            if(eventObj.AlertLevel!= null) LevelName = eventObj.AlertLevel.LevelName;
            NameEvent = eventObj.Name;
            // The icon is chosen from the event-type name, as in the id path.
            ImageEvent = SetImageEvent(eventObj.EventTypes?.Name);
            // .Date drops the time of day. With es-ES, the "dddd" and "MMMM" parts give Spanish
            // weekday and month names.
            var date = eventObj.DateOcurrence.Date;
            DateOccurre = date.ToString("dddd dd MMMM, yyyy", new CultureInfo("es-ES"));
        }
        public EventDetailPageViewModel(Page page, int id) : base(page)
        {
            Title = "Detalle Del Evento";
            this.navigationServices = new NavigationServices();
            this.miratixApiClient = new MiratixApiClient();
            // Passes this page's Title, "Detalle Del Evento", to NavigationEvent.
            GoToFilterPage = new Command(async () => await navigationServices.NavigationEvent(Title));
            // SetDetailById is async void, so the constructor returns with empty fields that fill
            // in once the fetch completes.
            SetDetailById(id);
        }


        #endregion

        #region propiedades comando
        public Command ShareCommand
        {
            // The !IsBusy predicate is read only when CanExecute is queried. Changing IsBusy by
            // itself does not raise CanExecuteChanged.
            get => shareCommand ?? (shareCommand = new Command(async () => await ExecuteShareCommand(), () => { return !IsBusy; }));
        }
        #endregion
        #region Comandos
        private async Task ExecuteShareCommand()
        {
            try
            {
               // Shares fixed text, title and chooser title rather than the event's data. Any
               // failure is silently ignored.
               await CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                {
                    Text = "que me cuentas",
                    Title = "moreno"
                },
                new Plugin.Share.Abstractions.ShareOptions
                {
                    ChooserTitle = "bueno"
                });
            }
            catch (Exception)
            {
            }
        }


        #endregion

        #region Propiedades

        public string DateOccurre
        {
            set
            {
                dateOccurre = value;
                base.RaisePropertyChanged(nameof(DateOccurre));
            }
            get => dateOccurre;
        }

        public string Description
        {
            set
            {
                description = value;
                base.RaisePropertyChanged(nameof(Description));
            }
            get => description;
        }

        public string LevelName
        {
            set
            {
                levelName = value;
                base.RaisePropertyChanged(nameof(LevelName));
            }
            get => levelName;
        }

        public string NameEvent
        {
            set
            {
                nameEvent = value;
                base.RaisePropertyChanged(nameof(NameEvent));
            }
            get => nameEvent;
        }



        public string TypeEventName
        {
            set
            {
                typeEventName = value;
                base.RaisePropertyChanged(nameof(TypeEventName));
            }
            get => typeEventName;
        }

        public Command GoToFilterPage { get;}
        private async void SetDetailById(int id)
        {
            try
            {
                // A null result, or one with null EventTypes, throws in the lines below. The catch
                // then shows a message, and fields set before the throw keep their values.
                var eventModel = await miratixApiClient.GetEvent(id);
           
                    Description = eventModel.Description;
                    if(eventModel.AlertLevel!= null) LevelName = eventModel.AlertLevel.LevelName;
                    NameEvent = eventModel.Name;
                    ImageEvent = SetImageEvent(eventModel.EventTypes.Name);
                    var date = eventModel.DateOcurrence.Date;
                    // The same pattern as the other constructor's "dddd dd MMMM, yyyy".
                    var text = date.ToString("dddd dd MMMM, yyyy", new CultureInfo("es-ES"));
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        // Capitalises only the first letter of the weekday, e.g. "lunes 05 marzo,
                        // 2018" becomes "Lunes 05 marzo, 2018".
                        DateOccurre = text[0].ToString().ToUpper() + text.Substring(1);
                    }
                    // Only the id path sets TypeEventName, and it reuses the same name that chose
                    // the icon.
                    TypeEventName = eventModel.EventTypes.Name;
            }
            catch (Exception)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al conectarse al servidor");
            }
        }

        public string ImageEvent
        {
            set
            {
                imageEvent = value;
                base.RaisePropertyChanged(nameof(ImageEvent));
            }
            get => imageEvent;
        }
        /// <summary>
        /// Returns a file name without any network call. A null name from the ?. in the other
        /// constructor matches no case, so it gets "ic_huracan.png", as any unknown name does.
        /// </summary>
        private string SetImageEvent(string eventName)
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

        #endregion

    }
}
