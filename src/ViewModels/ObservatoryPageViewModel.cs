/*
 * Backs a page that opens a fixed web address in the device browser and can reopen the master
 * menu. ShowMasterPage's can-execute check reads IsBusy, which ExecuteGoToBrowser sets only around
 * the Device.OpenUri call.
 */
using ZenlaDor.Services;
using System;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    class ObservatoryPageViewModel : BaseViewModel
    {
        Command showMasterPage;

        public ObservatoryPageViewModel(Page page) : base(page)
        {
            Title = "Observatorio";
            GoToBrowser = new Command(ExecuteGoToBrowser);
        }

        void ExecuteGoToBrowser()
        {
            IsBusy = true;
            try
            {
                Device.OpenUri(new Uri("http://dr-obs.ccny.cuny.edu/"));
            }
            catch (Exception)
            {

            }
            finally
            {
                // finally resets IsBusy even when opening the address throws.
                IsBusy = false;
            }
        }

        public Command GoToBrowser { get; }

        public Command ShowMasterPage
        {
            get
            {
                return showMasterPage ?? (showMasterPage = new Command(ExecuteShowMasterPage, () => !IsBusy));
            }
        }

        void ExecuteShowMasterPage()
        {
            App.Master.IsPresented = true;
        }
    }
}
