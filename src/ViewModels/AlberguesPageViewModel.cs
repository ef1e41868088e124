/*
 * Lists shelters for the user. Construction starts LondAlbergues, which fetches the first page
 * from the API, shows it, stores it in the local cache under "albergues" and reads the paging
 * headers. Construction also starts a province search. Neither is awaited, so the two run
 * interleaved. On iOS the search asks the server for the province and shows a placeholder row when
 * nothing matches. On other platforms it filters the cached list. Choosing a shelter sends it
 * through MessagingCenter under "RefreshMapWithPoit" and navigates back.
 */
using Akavache;
using ZenlaDor.Models;
using ZenlaDor.Services;
using FreshMvvm;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using RefitInternalGenerated;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    public class AlberguesPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Url of the next page of shelters, taken by LondAlbergues from the "next" entry of the
        /// Link header; stays null until a load finds one.
        /// </summary>
        public string NextPage { get; set; }
        /// <summary>
        /// Row count read from the Total response header; stays 0 until a load succeeds.
        /// </summary>
        public int TotalData { get; set; }
        /// <summary>
        /// Starts empty, so the IsNullOrWhiteSpace checks see no active filter until the user
        /// types.
        /// </summary>
        private string searchText = string.Empty;

        /// <summary>
        /// The API client and dialog service are created first because LondAlbergues uses them as
        /// soon as it starts, before its first await returns.
        /// </summary>
        public AlberguesPageViewModel(Page page) : base(page)
        {
            Title = "Albergues";
            miratixApiClient = new MiratixApiClient();
            navigationServices = new NavigationServices();
            dialogService = new DialogService();
            LondAlbergues();
            // The search filters on SearchText, which is still empty here. On iOS it therefore
            // only swaps in a new empty collection; on other platforms it copies the whole cached
            // list.
            ExecuteSearchDataCommand(AppCommonData.PrivinceNameUserLog);
            IsFilterActive = false;

        }

        /// <summary>
        /// Setting the text only raises the change notice; the list changes only when SearchData
        /// runs.
        /// </summary>
        public string SearchText
        {
            get
            {
                return searchText;
            }

            set
            {
                searchText = value;
                base.RaisePropertyChanged("SearchText");
            }
        }

        #region Property

        private NavigationServices navigationServices;
        private MiratixApiClient miratixApiClient;
        private DialogService dialogService;
        private bool isLoadingIncrementally = false;
        public bool IsLoadingIncrementally
        {
            get { return isLoadingIncrementally; }
            set
            {
                isLoadingIncrementally = value;
                RaisePropertyChanged("IsLoadingIncrementally");
            }
        }

        private bool isFilterActive = false;
        /// <summary>
        /// True while the list holds a province search result instead of the full list.
        /// </summary>
        public bool IsFilterActive
        {
            get { return isFilterActive; }
            set
            {
                isFilterActive = value;
                RaisePropertyChanged("IsFilterActive");
            }
        }

        #endregion Property
        #region Commands

        /// <summary>
        /// This command is used to search shelters by province
        /// </summary>
        private RelayCommand<string> searchData;
        /// <summary>
        /// Built on first read and reused afterwards, so every binding shares one command instance.
        /// </summary>
        public RelayCommand<string> SearchData
        {
            get
            {
                return searchData ??
                    (searchData = new RelayCommand<string>(ExecuteSearchDataCommand));
            }
        }
        private async void ExecuteSearchDataCommand(string v)
        {
            try
            {
                // A fresh collection is set first, so the previous result disappears at once and
                // each branch below fills the new one.
                AlberguesItems = new ObservableCollection<AlberguesModel>();
                var cache = BlobCache.LocalMachine;
                // iOS queries the server for the province; other platforms filter the list
                // LondAlbergues cached.
                if (Device.RuntimePlatform == Device.iOS)
                {

                    if (!string.IsNullOrWhiteSpace(SearchText))
                    {
                        // The province name goes into the q[province_name_eq] query string; the
                        // result is still filtered locally below.
                        HttpResponseMessage albergues = await miratixApiClient.GetSafe_locations(AppCommonData.UrlMiratixApi + "/safe_locations?q[province_name_eq]=" + SearchText + "");
                        var alberguesBack = await albergues.Content.ReadAsStringAsync();
                        List<AlberguesModel> listAlbergue = JsonConvert.DeserializeObject<List<AlberguesModel>>(alberguesBack);
                        AlberguesItems.Clear();
                        IsFilterActive = true;
                        if (AlberguesItems != null)
                        {
                            foreach (var item in listAlbergue)
                            {
                                // Case-insensitive substring match: searching "nor" keeps a
                                // shelter in province "Norte". A shelter with no province throws,
                                // and the empty catch keeps only the matches added so far.
                                if (item.province.Name.ToLower().Contains(SearchText.ToLower()))
                                {
                                    AlberguesItems.Add(item);
                                }

                            }
                            if (AlberguesItems.Count == 0)
                            {
                                // The placeholder is a shelter with only its name set, so the list
                                // shows the message as a row. Tapping it sends this mostly empty
                                // model to the map.
                                AlberguesItems.Add(new AlberguesModel { name = "Aun no hay albergues en esta provincia." });


                            }

                        }
                    }
                }
                else
                {
                    // Reads the list LondAlbergues stored. If nothing is stored yet, the read
                    // throws and the empty catch leaves an empty list.
                    List<AlberguesModel> ListAlbergues = await cache.GetObject<List<AlberguesModel>>("albergues");
                    // The filter is active only with a province to search for; without one the
                    // whole cached list shows and paging goes on.
                    IsFilterActive = !string.IsNullOrWhiteSpace(SearchText);
                    AlberguesItems.Clear();
                    if (!string.IsNullOrWhiteSpace(SearchText))
                    {


                        if (AlberguesItems != null)
                        {
                            foreach (var item in ListAlbergues)
                            {

                                if (item.province.Name.ToLower().Contains(SearchText.ToLower()))
                                {
                                    AlberguesItems.Add(item);
                                }
                            }
                        }
                    }
                    else
                    {

                        // No filter: the whole cached list is copied in its stored order.
                        foreach (var item in ListAlbergues)
                        {
                            AlberguesItems.Add(item);
                        }

                    }

                }

            }
            catch (Exception)
            {
               
            }

        }
        /// <summary>
        /// This command sends the selected shelter to the map
        /// and goes back to the previous page.
        /// </summary>
        private RelayCommand<object> goToDetailPage;

        public RelayCommand<object> GoToDetailPage
        {
            get
            {
                return goToDetailPage ??
                    (goToDetailPage = new RelayCommand<object>(ExecuteGoToDetailPage));
            }
        }

        /// <summary>
        /// An argument that is not an AlberguesModel becomes null and is still sent. Subscribers to
        /// "RefreshMapWithPoit" receive it before the navigation back.
        /// </summary>
        private async void ExecuteGoToDetailPage(object obj)
        {

           
            AlberguesModel alerberLocationsModel = obj as AlberguesModel;

            MessagingCenter.Send(this, "RefreshMapWithPoit", alerberLocationsModel);

            await navigationServices.NavigationBack();

        }
        #endregion Commands

        #region Properties
        private ObservableCollection<AlberguesModel> alberguesItems;

        /// <summary>
        /// Both loaders replace this collection as a whole, and the change notice makes bindings
        /// pick up the new instance.
        /// </summary>
        public ObservableCollection<AlberguesModel> AlberguesItems
        {
            get { return alberguesItems; }
            set
            {
                alberguesItems = value;
                RaisePropertyChanged("AlberguesItems");
            }
        }

        #endregion Properties

        /// <summary>
        /// Loads the first page of shelters, then reads the paging headers. Missing "Link" or
        /// "Total" headers throw after the items are already shown, so NextPage and TotalData keep
        /// their old values; any failure is told to the user.
        /// </summary>
        private async void LondAlbergues()
        {
            AlberguesItems = new ObservableCollection<AlberguesModel>();
            // The page shows busy and hides its content while loading; the finally block restores
            // both states even when the load fails.
            IsBusy = true;
            IsVisible = false;
            try
            {
                HttpResponseMessage albergues = await miratixApiClient.GetSafe_locations(AppCommonData.UrlMiratixApi + "/safe_locations");
                var alberguesBack = await albergues.Content.ReadAsStringAsync();
                List<AlberguesModel> listAlbergue = JsonConvert.DeserializeObject<List<AlberguesModel>>(alberguesBack);
                AlberguesItems.Clear();
                foreach (var item in listAlbergue)
                {
                    AlberguesItems.Add(item);

                }
                // Caches the first page under "albergues", the key that the non-iOS search reads
                // back.
                await BlobCache.LocalMachine.InsertObject("albergues", listAlbergue);
                // Only the first value of each header is read.
                var links = albergues.Headers.GetValues("Link").ElementAt(0);
                var total=albergues.Headers.GetValues("Total").ElementAt(0);
                // A non-numeric Total throws here and also goes to the error message.
                TotalData = Convert.ToInt32(total);
                // The Link header is split into entries of the form url>; rel="next"; removing "<"
                // and cutting the "next" entry at its '>' leaves the bare url.
                foreach (var item in links.Replace("<", "").Split(','))
                {
                    if (item.Contains("next"))
                    {
                        // The entry " /safe_locations?page=2>; rel="next"" splits at '>' into "
                        // /safe_locations?page=2", and Trim removes the space. If several entries
                        // contain "next", the last one wins.
                        var nextLink = item.Split('>')[0].Trim();
                        NextPage=nextLink;
                    }


                }
               
            }
            catch (Exception)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
            }
        }

    }
}
