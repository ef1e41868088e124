/*
 * Loads the list of notices and opens a notice's detail page when one is selected. loadNotice
 * assigns a new empty NoticesData, requests /avisos, and for each element of the JSON array adds a
 * NoticeModel built from content, id, title, institution and image. The title is also passed
 * through setLenghtTitle to fill ShortMessage. Selecting a notice pushes a NoticeDetail page onto
 * App.Master.Detail's navigation stack, using the notice's string id converted to int.
 */
using ZenlaDor.Models;
using ZenlaDor.Services;
using ZenlaDor.Views;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    public class NoticesViewModel : BaseViewModel
    {
        MiratixApiClient miratixApiClient;
        DialogService dialogService;
        RelayCommand<Object> gotoNoticeDetailPage;
        ObservableCollection<NoticeModel> noticesData;
        public NoticesViewModel(Page page) : base(page)
        {
            miratixApiClient = new MiratixApiClient();
            dialogService = new DialogService();

            // loadNotice is async void, so the constructor returns before the request completes
            // and NoticesData fills in afterwards.
            loadNotice();

        }

        public RelayCommand<object> GotoNoticeDetailPage
        {
            get
            {
                return gotoNoticeDetailPage ?? (gotoNoticeDetailPage= new RelayCommand<object>(ExecuteGotoNoticeDetailPage)); ;
            }
        }

        async void ExecuteGotoNoticeDetailPage(object e)
        {
            // The as cast yields null for any other type, so such parameters are ignored.
            var selectedNotice = e as NoticeModel;
            if (selectedNotice != null)
            {
                // Convert.ToInt32 returns 0 for a null id and throws FormatException for a
                // non-numeric one.
                await App.Master.Detail.Navigation.PushAsync(new NoticeDetail((Convert.ToInt32(selectedNotice.id))));
            }
        }

        public ObservableCollection<NoticeModel> NoticesData
        {
            get
            {
                return noticesData;
            }

            set
            {
                this.noticesData = value;
                RaisePropertyChanged("NoticesData");
            }
        }

        async void loadNotice()
        {
            try
            {
                // The empty collection is assigned before the request, so the bound list is
                // cleared first. Each later Add raises the collection's own change notification.
                NoticesData = new ObservableCollection<NoticeModel>();
                var response = await miratixApiClient.Get("/avisos");
                JArray notices = (JArray)JsonConvert.DeserializeObject(response);
                foreach (JToken item in notices)
                {
                    var noticemodel = new NoticeModel()
                    {
                        Description = item.Value<string>("content"),
                        id = item.Value<string>("id"),
                         TitleNotice = item.Value<string>("title"),
                        ShortMessage = setLenghtTitle(item.Value<string>("title")),
                        Institution = item.Value<string>("institution"),
                        ImageNotice = AppCommonData.UrlMiratixApi + item.Value<string>("image")
                    };
                 
                    NoticesData.Add(noticemodel);

                }
            }
            catch (Exception e)
            {
                // A failure partway through the loop leaves the notices added so far in
                // NoticesData.
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }


        }
    }
}
