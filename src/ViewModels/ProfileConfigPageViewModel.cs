/*
 * Backs the profile settings page with two commands: sign-out and opening the profile update page.
 * Sign-out writes false under four login-flag keys and true under PressGetOut in Akavache's
 * LocalMachine cache, then calls ExitSession. The writes are awaited in order, so an exception
 * from any of them skips the remaining writes and ExitSession.
 */
using System;
using System.Reactive.Linq;
using Akavache;
using Xamarin.Forms;
using ZenlaDor.Services;
using System.Threading.Tasks;
using ZenlaDor.Models;

namespace ZenlaDor.ViewModels
{
    public class ProfileConfigPageViewModel : BaseViewModel
    {

        NavigationServices navigationServices;
        /// <summary>
        /// Backing field for GotoUpdatePerfilCommad, created on first read.
        /// </summary>
        Command gotoUpdatePerfilCommad;
        public ProfileConfigPageViewModel(Page page) : base(page)
        {
            Title = "configuración";
            GotoWelcomePageCommad = new Command(ExecuteGotoWelcomePageCommad);
            navigationServices = new NavigationServices();
        }

        public Command GotoWelcomePageCommad { get; }

        async void ExecuteGotoWelcomePageCommad()
        {
            try
            {
                await BlobCache.LocalMachine.InsertObject("IsGoogleUser", false);
                await BlobCache.LocalMachine.InsertObject("IsFacebookUser", false);
                await BlobCache.LocalMachine.InsertObject("IsTwiterUser", false);
                await BlobCache.LocalMachine.InsertObject("IsAnmymousUserLogin", false);
                await BlobCache.LocalMachine.InsertObject("PressGetOut", true);

                navigationServices.ExitSession();
            }
            catch (Exception)
            {

            }
        }

        public Command GotoUpdatePerfilCommad
        {
            get
            {
               // The lambda awaits the Task-returning method, so navigation failures are caught
               // inside ExecuteGotoUpdatePerfilCommad.
               return gotoUpdatePerfilCommad ?? ( gotoUpdatePerfilCommad = new Command(async  () =>{
                   await ExecuteGotoUpdatePerfilCommad();
               }));
            }
        }

        async Task ExecuteGotoUpdatePerfilCommad()
        {
            try
            {
                await navigationServices.NavigationUpdateProfilePage();
            }
            catch (Exception)
            {

            }
        }
    }
}
