/*
 * Loads recommendations through the API client, keeps those that pass an event-relation filter,
 * and shows them in an observable list of shortened title and description entries that a page
 * binds to. The constructor only creates the navigation and API services, so ItemsRecommen stays
 * null until loadData is called. Each call to loadData replaces the list before it fetches. The
 * commands are created on first read and then cached; they open the master page, the filter page,
 * or a detail page for a tapped item.
 */
using ZenlaDor.Models;
using ZenlaDor.Services;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    class RecommendationsPageViewModel : BaseViewModel
    {
        NavigationServices navigationServices;
        MiratixApiClient miratixApiClient;

        int selectEventRelation;

        public int SelectEventRelation
        {
            get { return selectEventRelation; }
            set
            {
                selectEventRelation = value;
                RaisePropertyChanged("SelectEventRelation");
            }
        }

        Command goToFilterPage;

        public Command GoToFilterPage
        {
            
            // Built on first read and reused. The second lambda is the can-execute check, which
            // reports false while IsBusy is set.
            get { return goToFilterPage ?? (goToFilterPage = new Command(async () => await ExecuteGoToFilterPage(), () => { return !IsBusy; })); }
        }

        async Task ExecuteGoToFilterPage()
        {
            await navigationServices.NavigationToFilterRecommen();
        }

      


        public RecommendationsPageViewModel(Page page) : base(page) {
            Title = "Recomendaciones";
            navigationServices = new NavigationServices();
            miratixApiClient = new MiratixApiClient();
        }


        Command showMasterPage;
        public Command ShowMasterPage
        {
            get
            {
                return showMasterPage
                    ?? (showMasterPage = new Command(ExecuteShowMasterPage, () => { return !IsBusy; }));
            }
        }
        void ExecuteShowMasterPage()
        {
            App.Master.IsPresented = true;
        }

        /// <summary>
        /// Casts the command parameter to Recommendations and navigates with the "Recommen" key and
        /// that item's id. Any exception, including one from the cast, is caught and dropped, so a
        /// parameter of another type does nothing.
        /// </summary>
        async void ExecuteCommand(object obj)
        {
            try
            {
                var recoTest = (Recommendations)obj;
                await navigationServices.NavigateFromHomeToDetail("Recommen", recoTest.id);
            }
            catch (Exception e)
            {

            }



        }

        RelayCommand<object> navigationInsideDetail;

        public RelayCommand<object> NavigateToDetailPage
        {
            get { return navigationInsideDetail ?? (navigationInsideDetail = new RelayCommand<object>(ExecuteCommand)); }
        }



        ObservableCollection<RecommendationTestModel> itemsRecommen;

        public ObservableCollection<RecommendationTestModel> ItemsRecommen
        {
            get { return itemsRecommen; }
            set
            {
                itemsRecommen = value;
                RaisePropertyChanged("ItemsRecommen");
            }
        }
        public async void loadData()
        {
            // The list is replaced rather than cleared, so the view gets one property change and
            // shows an empty list while the request runs. If a later step throws, the list keeps
            // whatever was added by then.
            ItemsRecommen = new ObservableCollection<RecommendationTestModel>();

            try
            {
                var response = await miratixApiClient.GetRecommendations();

                if (response != null)
                {
                    foreach (var item in response)
                    {
                        // Only items whose event_relation contains "durante", case-insensitively,
                        // are listed, and a null one is skipped; a null title or event type leaves
                        // just " ..." for that text.
                        if (item.event_relation?.ToLower().Contains("durante") == true)
                        {
                            ItemsRecommen.Add(new RecommendationTestModel()
                            {
                                TitleRecomm = item.title?.Substring(0, Math.Min(20, item.title.Length)) + " ...",
                                DescriptionRecomm = item.event_type?.Description?.Substring(0, Math.Min(40, item.event_type.Description.Length)) + " ...",
                                ID = item.id
                            });
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }
    }
}
