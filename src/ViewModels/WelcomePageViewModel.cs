using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Xamarin.Forms;
using ZenlaDor.Services;
using ZenlaDor.Views;

namespace ZenlaDor.ViewModels
{
    /// <summary>
    /// View model behind the welcome page: entry without an account, email login and social
    /// sign-in, each pushed on the welcome NavigationPage.
    /// </summary>
    public class WelcomePageViewModel : BaseViewModel
    {
        NavigationServices navigationServices;

        #region Fields

        private Command gotoAvoidPage;
        private Command goToLoginPage;
        private Command loginWithTwiterCommand;
        private Command loginWithFacebookCommad;
        private Command loginWithGoogleCommand;

        bool showDirectoAction;
        #endregion

        #region Constructors
        public WelcomePageViewModel(Page page) : base(page)
        {
            Title = "Bienvenido";
            navigationServices = new NavigationServices();
            ShowDirectoAction = true;
        }
        #endregion

        /// <summary>
        /// Muestra la opcion de entrar sin registrarse
        /// </summary>
        public bool ShowDirectoAction
        {
            get { return showDirectoAction; }
            set
            {
                showDirectoAction = value;
                RaisePropertyChanged("ShowDirectoAction");
            }
        }

        #region Commands

        /// <summary>
        /// Entrar directamente: elegir la provincia sin cuenta
        /// </summary>
        public Command GotoAvoidPage
        {
            get
            {
                return gotoAvoidPage ??
                    (gotoAvoidPage = new Command(async () => await PushPage(() => new AvoidRegisterPage()), () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Ir a la ventana de login con correo
        /// </summary>
        public Command GoToLoginPage
        {
            get
            {
                return goToLoginPage ??
                    (goToLoginPage = new Command(async () => await PushPage(() => new LoginPage()), () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Obtiene el login O registar con twiter
        /// </summary>
        public Command LoginWithTwiterCommand
        {
            get
            {
                return loginWithTwiterCommand ??
                    (loginWithTwiterCommand = new Command(async () => await PushPage(() => new LoginTwiterPage()), () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Permite loguarse con google
        /// </summary>
        public Command LoginWithGoogleCommand
        {
            get
            {
                return loginWithGoogleCommand ??
                    (loginWithGoogleCommand = new Command(async () => await PushPage(() => new LoginGooglePage()), () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Permite loguarse con facebook
        /// </summary>
        public Command LoginWithFacebookCommad
        {
            get
            {
                return loginWithFacebookCommad ??
                    (loginWithFacebookCommad = new Command(async () => await ExecuteloginWithFacebookCommad(), () => { return !IsBusy; }));
            }
        }

        /// <summary>
        /// Pushes on the welcome NavigationPage, so MainPage must be a NavigationPage.
        /// </summary>
        async Task PushPage(Func<Page> nextPage)
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(nextPage());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Ejcuta el metodo de login con facebook
        /// </summary>
        async Task ExecuteloginWithFacebookCommad()
        {
            try
            {
                //Consulto en Akavache si existe un token de session de facebook
                var keysblobcache = await BlobCache.Secure.GetAllKeys();

                if (!keysblobcache.Contains("tokenfacebook"))//Valido que si no hay una token de session
                {
                    await navigationServices.NavigateToFacebookPageAuth();
                }
                else
                {
                    Application.Current.MainPage = new MasterPage();
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion
    }
}
