/*
 * Fills a province picker from the API each time the page appears and loads a list of shelter
 * records page by page as the user scrolls. OnAppearing lists the province names and stores the
 * name whose Id matches AppCommonData.id_province_user. ListView_OnItemAppearing fetches the page
 * at the view model's NextPage and appends its items to AlberguesItems. It then caches the whole
 * list and takes the next page address from the response's Link header. The view model's
 * IsLoadingIncrementally flag keeps one page fetch from starting while another is running.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Akavache;
using System.Net.Http;
using ZenlaDor.Models;
using ZenlaDor.Services;
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using ZenlaDor.Helpers;

namespace ZenlaDor.Views
{
    public partial class AlberguesPage : ContentPage
    {
        MiratixApiClient miratixApiClient;
        AlberguesPageViewModel alberguesPageViewModel;
        ProvinceModel DataProvince;

        int maxPageShow;
		public AlberguesPage()
        {
            maxPageShow = 100;
            InitializeComponent();
            miratixApiClient = new MiratixApiClient();
            // The view model is kept in a field because the scroll handler reads and updates its
            // paging state.
            BindingContext = alberguesPageViewModel = new AlberguesPageViewModel(this);
           
        }

        void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection stops the row from staying highlighted, so tapping the same
            // row again raises the event again.
            ListViewHome.SelectedItem = null;
        }

        protected async override void OnAppearing()
        {
            try
            {
                var listProvinces = await miratixApiClient.GetProvinces();
                // Clearing first keeps repeated appearances of the page from duplicating the
                // names.
                PickerProvice.Items.Clear();

                if (listProvinces == null || listProvinces.Count == 0)
                {
                    // With no provinces, this placeholder stays as the only picker entry.
                    PickerProvice.Items.Add("no hay data");
                    return;
                }


                foreach (var item in listProvinces)
                {
                    PickerProvice.Items.Add(item.Name);
                    if (item.Id ==  AppCommonData.id_province_user)
                    {
                        AppCommonData.PrivinceNameUserLog = item.Name;
                    }
                }

            }
            catch (Exception)
            {
            }
           

        }

        async void ListView_OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var itemsSource = ListViewHome.ItemsSource as System.Collections.IList;
            // If ItemsSource is not an IList, both indexes stay 0, so 0 + 10 >= 0 and the prefetch
            // test passes.
            int itemIndex = itemsSource != null ? itemsSource.IndexOf(e.Item) : 0;
            int lastItemIndex = 0;

            if (itemsSource != null)
            {
                lastItemIndex = Math.Max(itemsSource.Count - 1, 0);
            }


             // Prefetch once the visible item is within 10 of the end. For example, with 30 items
             // the last index is 29, so showing item 19 starts loading the next page, unless a
             // page is already loading or the last page is in.
             if (itemIndex + 10 >= lastItemIndex && !alberguesPageViewModel.IsFilterActive && !alberguesPageViewModel.IsLoadingIncrementally && alberguesPageViewModel.NextPage != null)
            {
                alberguesPageViewModel.IsLoadingIncrementally = true;

                try
                {
                var nextData =  await miratixApiClient.GetSafe_locations(alberguesPageViewModel.NextPage);

                var dataContent = await nextData.Content.ReadAsStringAsync();

                var responseItems = JsonConvert.DeserializeObject<List<AlberguesModel>>(dataContent);

                if (alberguesPageViewModel.IsLoadingIncrementally)
                {
                    foreach (var item in responseItems)
                    {
                        alberguesPageViewModel.AlberguesItems.Add(item);
                    }

                    // The whole list is cached under "albergues", not just the new page, so the
                    // cache holds every item loaded so far.
                    await BlobCache.LocalMachine.InsertObject("albergues", alberguesPageViewModel.AlberguesItems.ToList());




                    alberguesPageViewModel.IsLoadingIncrementally = false;

                   // No Link header or no next entry: the last page is in.
                   alberguesPageViewModel.NextPage = null;
                   // If the Link header is missing, GetValues throws and the catch skips the rest,
                   // so NextPage stays null.
                   var links = nextData.Headers.GetValues("Link").ElementAt(0);


                   // Removing '<' and splitting on commas gives one entry per link, shaped like
                   // address>; rel="next".
                   var arr = links.Replace("<", "").Split(',');

                    foreach (var item in arr)
                    {

                        if (item.Contains("rel=\"next\""))
                        {

                           // The entry marked rel="next" holds the next page address up to its
                           // closing '>'.
                           var nextPage = item.Split('>')[0].Trim();

                            alberguesPageViewModel.NextPage = nextPage;


                        }
                    }



                }
                }
                catch (Exception)
                {
                }
                // The flag is reset after both success and failure, so a failed fetch does not
                // block later loads.
                alberguesPageViewModel.IsLoadingIncrementally = false;

                
            }

        }
    }
}
