/*
 * Backs the shelters screen. SegmenTake holds the selected segment and opens the shelters page
 * when the shelters segment is chosen, while ShowMasterPage opens the side menu.
 */
using ZenlaDor.Models;
using FreshMvvm;
using ZenlaDor.Services;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
namespace ZenlaDor.ViewModels
{
    public class LocationPageViewModel : BaseViewModel
    {

        MiratixApiClient miratixApiClient;
        NavigationServices navigationServices;

        public LocationPageViewModel(Page page) : base(page)
        {

            Title = "Albergues";
            navigationServices = new NavigationServices();

            ShowMasterPage = new Command(ExecuteShowMasterPage);
        }

        private enum SegmentType
        {
            ShowMap = 0,
            Albergues = 1,
        };
        /// <summary>
        /// Starts on the map segment, value 0.
        /// </summary>
        int segmenTake = (int)SegmentType.ShowMap;


        public int SegmenTake
        {
            get { return this.segmenTake; }
            set
            {
                segmenTake = value;
                RaisePropertyChanged("SegmenTake");

                // Navigation runs on every set to 1, even when the value is already 1. Setting 0
                // only updates the binding.
                if(segmenTake == (int)SegmentType.Albergues)
                {
                    navigationServices.NavigationToAlberguesPage();
                }

            }
        }

        void ExecuteShowMasterPage()
        {
            // Setting IsPresented slides open the master menu of the app's master-detail page.
            App.Master.IsPresented = true;
        }

        public Command ShowMasterPage { get; }
    }
}
