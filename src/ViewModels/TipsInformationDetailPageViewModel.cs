/*
 * Backs the tip detail page. The constructor that takes an id loads that tip through the API
 * client and fills Titles, Description and Imagesource, which the view is told about through
 * RaisePropertyChanged. The constructor without an id only creates the services and leaves every
 * property unset. ShareCommand opens the platform share sheet with a fixed message.
 */
using System;
using System.Threading.Tasks;
using ZenlaDor.Services;
using Xamarin.Forms;
using ZenlaDor.Models;
using Plugin.Share.Abstractions;
using Plugin.Share;

namespace ZenlaDor.ViewModels
{
    public class TipsInformationDetailPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Read on each access, so image URLs use the current value in AppCommonData.
        /// </summary>
        static string URL_MIRATIX_API => AppCommonData.UrlMiratixApi;
        NavigationServices navigationServices;
        MiratixApiClient miratixApiClient;
        DialogService dialogService;

        Command shareCommand;

        public TipsInformationDetailPageViewModel(Page page) : base(page)
        {
            Title = "Tips";
            dialogService = new DialogService();
            miratixApiClient = new MiratixApiClient();
            navigationServices = new NavigationServices();
        }
        /// <summary>
        /// SetTipsDetailsById is async void, so the properties fill in after construction; a failure
        /// leaves them unset and shows a message.
        /// </summary>
        public TipsInformationDetailPageViewModel(Page page, int id) : base(page)
        {
            Title = "Tips";
            dialogService = new DialogService();
            miratixApiClient = new MiratixApiClient();
            navigationServices = new NavigationServices();
            SetTipsDetailsById(id);
        }

        public Command ShareCommand
        {
            // Created on first read and cached. Its can-execute check reports false while IsBusy
            // is set.
            get { return shareCommand ?? (shareCommand = new Command(async () => await ExecuteShareCommand(), () => { return !IsBusy; })); }
        }

        async Task ExecuteShareCommand()
        {
            try
            {
                // The text and titles are fixed and do not depend on the tip shown. A failure to
                // share is caught and ignored.
                await CrossShare.Current.Share(new ShareMessage { Text = "que me cuentas", Title = "moreno" }, new ShareOptions { ChooserTitle = "bueno" });
            }
            catch (Exception ex)
            {


            }


        }




        string eventRelation;

        public string EventRelation
        {
            get { return eventRelation; }
            set
            {
                eventRelation = value;
                RaisePropertyChanged("EventRelation");
            }
        }

        string titles;

        public string Titles
        {
            get { return titles; }
            set
            {
                titles = value;
                RaisePropertyChanged("Titles");
            }
        }

        string description;

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                RaisePropertyChanged("Description");
            }
        }

        string imageSource;

        public string Imagesource
        {
            get { return imageSource; }
            set
            {
                imageSource = value;
                RaisePropertyChanged("Imagesource");
            }
        }


        private async void SetTipsDetailsById(int id)
        {

            try
            {
                var tips = await miratixApiClient.GetTip("", id);
                // A null tip leaves the properties as they were and shows no message. Only an
                // exception shows the connection error.
                if (tips != null)
                {
                    Titles = tips.name;
                    Description = tips.description;
                    // The image path is appended directly to the API base URL, with no separator
                    // added between them.
                    Imagesource = URL_MIRATIX_API + tips.image;
                }
            }
            catch (Exception ex)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al conectarse al servidor");
            }
        }
    }
}
