/*
 * Backs the password recovery page with one command that shows a message asking the user to check
 * their email, then replaces the app's main page with a navigation page rooted at WelcomePage.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaDor.Services;
using Plugin.Connectivity;
using ZenlaDor.Views;

namespace ZenlaDor.ViewModels
{
    public class RecoverPasswordPageViewModel : BaseViewModel
    {
        DialogService dialogService;

        public RecoverPasswordPageViewModel(Page page): base(page)
        {
            Title = "Recuperar Contraseña";
            dialogService = new DialogService();


        }

        public Command SendValidationEmailCommad
        {
            get { return sendValidationEmailCommad ?? (sendValidationEmailCommad = new Command(async () => await ExecuteSendValidationEmailCommad(), () => { return !IsBusy; })); }
        }

        /// <summary>
        /// No request is made here. If showing the dialog throws, the exception is dropped and the
        /// main page is left as it was.
        /// </summary>
        private async Task ExecuteSendValidationEmailCommad()
        {
            try
            {
                await dialogService.ShowMessage("Mensaje", "Verifique su correo electronico");
                Application.Current.MainPage = new NavigationPage(new WelcomePage());
            }
            catch (Exception ex)
            {


            }
        }

        Command sendValidationEmailCommad;

    }
}
