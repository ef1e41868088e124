/*
 * Shows one recommendation. The constructor that takes an id starts SetRecomendationDataDetail,
 * which fetches the record through MiratixApiClient.GetRecommendation and fills Titles,
 * Description, EventRelation and Imagesource for binding. The constructor without an id only
 * creates the services, so those properties stay null. IsBusy is true while the load runs and is
 * reset in finally. ShareCommand opens the platform share sheet through Plugin.Share's CrossShare
 * with fixed text and titles.
 */
using System;
using Xamarin.Forms;
using ZenlaDor.Services;
using System.Threading.Tasks;
using ZenlaDor.Models;
using Plugin.Share;
using Plugin.Share.Abstractions;

namespace ZenlaDor.ViewModels
{
    public class RecommendationsDetailPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Expression-bodied, so AppCommonData.UrlMiratixApi is read on every use instead of being
        /// captured once.
        /// </summary>
        static string URL_MIRATIX_API => AppCommonData.UrlMiratixApi;
        NavigationServices navigationServices;
        MiratixApiClient miratixApiClient;
        DialogService dialogService;

        Command shareCommand;

        string eventRelation;
        string titles;
        string description;
        string imageSource;
        public RecommendationsDetailPageViewModel(Page page) : base(page)
        {
            Title = "Recomendaciones";
            dialogService = new DialogService();
            miratixApiClient = new MiratixApiClient();
            navigationServices = new NavigationServices();
        }

        public RecommendationsDetailPageViewModel(Page page, int id) : base(page)
        {
            Title = "Recomendaciones";
            dialogService = new DialogService();
            miratixApiClient = new MiratixApiClient();
            navigationServices = new NavigationServices();

            // async void, so the constructor returns before the data arrives. The properties are
            // set later and raise their change notifications at that point.
            SetRecomendationDataDetail(id);
        }


        public Command ShareCommand
        {
            get
            {
                // Built once on first read. The lambda awaits ExecuteShareCommand, so share
                // failures end in that method's catch.
                return shareCommand ?? (shareCommand = new Command(async () =>
                {
                    await ExecuteShareCommand();
                }));
            }
        }

        async Task ExecuteShareCommand()
        {

            try
            {
                await CrossShare.Current.Share(new ShareMessage
                {
                    Text = "que me cuentas",
                    Title = "moreno"
                }, new ShareOptions
                {
                    ChooserTitle = "bueno"
                });
            }
            catch (Exception)
            {

            }

        }

        public string EventRelation
        {
            get
            {
                return eventRelation;
            }

            set
            {
                this.eventRelation = value;
                RaisePropertyChanged("EventRelation");
            }
        }
        public string Titles
        {
            get
            {
                return titles;
            }

            set
            {
                this.titles = value;
                RaisePropertyChanged("Titles");
            }
        }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                this.description = value;
                RaisePropertyChanged("Description");
            }
        }

        public string Imagesource
        {
            get
            {
                return imageSource;
            }

            set
            {
                this.imageSource = value;
                RaisePropertyChanged("Imagesource");
            }
        }

       async void SetRecomendationDataDetail(int id)
        {
            IsBusy = true;
            try
            {
                // Takes an empty path and the id; a null result throws on the next property
                // access, and the catch leaves the fields empty and shows a message.
                var recomendation=await miratixApiClient.GetRecommendation("",id);
                Titles= recomendation.title;
                Description= recomendation.description;
                // Example: an event_relation of "lluvias" gives "Qué hacer lluvias". A null
                // event_relation gives "Qué hacer " with the trailing space.
                EventRelation = "Qué hacer " + recomendation.event_relation;
                // Joined with no separator, so the slash between host and path must come from one
                // of the two values.
                Imagesource = URL_MIRATIX_API + recomendation.image;

            }
            catch (Exception)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al conectarse al servidor");
            }
            finally
            {
                // Runs on success and after the error dialog, so IsBusy never stays true after a
                // load.
                IsBusy = false;
            }
        }
    }
}
