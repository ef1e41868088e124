/*
 * Backs the informational tips list. LoadData fetches tips through the API client and fills
 * ItemsTipsInform with shortened entries, or with a placeholder entry when there are none. The
 * constructor starts a load without awaiting it, and RefreshCommand runs another load while IsBusy
 * is set. Tapping an item passes it to NavigationToDetail, which opens the detail page for that
 * tip's id.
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
    public class TipsInformationPageViewModel : BaseViewModel
    {
        NavigationServices navigationServices;
        MiratixApiClient miratixApiClient;
        DialogService dialogService;

        public TipsInformationPageViewModel(Page page) : base(page)
        {
            Title = "Tips Informativos";
            miratixApiClient = new MiratixApiClient();
            dialogService = new DialogService();
            navigationServices = new NavigationServices();
            // The returned task is not awaited, so IsBusy stays false for this first load.
            // LoadData sets the new empty list before its first await, so ItemsTipsInform is
            // non-null once the constructor returns.
            LoadData();
            ShowMasterPage = new Command(ExecuteShowMasterPage);
        }



        Command refreshCommand;

        public Command RefreshCommand
        {

            get { return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand())); }
        }

        /// <summary>
        /// IsBusy stays set until LoadData has ended.
        /// </summary>
        async Task ExecuteRefreshCommand()
        {
            IsBusy = true;



            try
            {
                // LoadData handles its own errors with a message. This catch returns quietly, and
                // finally still clears IsBusy.
                await LoadData();
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }



        }



        void ExecuteShowMasterPage()
        {
            App.Master.IsPresented = true;
        }



        public Command ShowMasterPage { get; }

        RelayCommand<object> navigationToDetail;

        public RelayCommand<object> NavigationToDetail
        {
            get { return navigationToDetail ?? (navigationToDetail = new RelayCommand<object>(ExecuteCommand)); }
        }



        /// <summary>
        /// The parameter must be a Tips item. Anything else throws at the cast and is ignored, so
        /// no page opens.
        /// </summary>
        void ExecuteCommand(object obj)
        {
            try
            {
                var tips = (Tips)obj;
                navigationServices.GotoTipsDetail(tips.id);
            }
            catch (Exception ex)
            {

            }
        }


        ObservableCollection<Tips> itemsTipsInform;

        public ObservableCollection<Tips> ItemsTipsInform
        {
            get { return itemsTipsInform; }
            set
            {
                itemsTipsInform = value;
                RaisePropertyChanged("ItemsTipsInform");
            }
        }

        private async Task LoadData()
        {
            // Each load fills its own collection, so an earlier load that ends later adds nothing
            // to the list shown.
            var items = ItemsTipsInform = new ObservableCollection<Tips>();

            try
            {
                var response = await miratixApiClient.GetTips();

                // Null and empty responses are treated alike: one entry named "no hay tips" is
                // added so the list is not blank.
                if (response == null || response.Count == 0)
                {
                    items.Add(new Tips() { name = "no hay tips" });
                    return;
                }
                foreach (var item in response)
                {
                    // Titles and descriptions are shortened by the helpers, then the description
                    // is trimmed and its line breaks become spaces.
                    items.Add(new Tips()
                    {
                        id = item.id,
                        name = setLenghtTitle(item.name),
                        description = setLenghtMessage(item.description).Trim().Replace("\n", " ")

                    });
                }
            }
            catch (Exception ex)
            {
                // Items added before the failure stay in the list, so a failed load can show a
                // partial list along with the message.
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
        }
    }
}
