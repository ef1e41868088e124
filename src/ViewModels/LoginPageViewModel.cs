using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenlaDor.Services;
using Newtonsoft.Json;
using System.Reactive.Linq;
using Xamarin.Forms;
using ZenlaDor.Views;
using HockeyApp;
using ZenlaDor.Models;
using Akavache;
using Plugin.Connectivity;
using Plugin.Media;

namespace ZenlaDor.ViewModels
{
    /// <summary>
    /// View model behind the sign-in page: email/password login, social sign-in navigation and
    /// prefill of the last email used.
    /// </summary>
    public class LoginPageViewModel : BaseViewModel
    {
        NavigationServices navigationServices;
        MiratixApiClient miratixApiClient;
        DialogService dialogService;
        

        #region Fields

        private Command loginWithTwiterCommand;
        private Command loginWithFacebookCommad;
        private Command loginWithGoogleCommad;

        public bool isVisible;
        #endregion

        #region Constructors
        /// <summary>
        /// The last email is loaded without being awaited, so Email may be set a moment after the
        /// page binds.
        /// </summary>
        public LoginPageViewModel(Page page) : base(page)
        {
           
            Title = "Iniciar sesión";
            miratixApiClient = new MiratixApiClient();
            navigationServices = new NavigationServices();
            dialogService = new DialogService();
            
            IsVisible = true;
            
            GotoRecoverPageCommad = new Command(ExecuteGotoRecoverPageCommad);

           
            
            SetDefaulEmailLastUserLogin();
        }

        #endregion


       


        #region Commands

        /// <summary>
        /// Obtiene el login O registar con twiter
        /// </summary>
        public Command LoginWithTwiterCommand
        {
            get
            {
                // The command is built once on first read; CanExecute follows IsBusy, but it is
                // only re-queried when ChangeCanExecute is raised.
                return loginWithTwiterCommand ??
                    (loginWithTwiterCommand = new Command(async () => await ExecuteloginWithTwiterCommand(), () => { return !IsBusy; }));
            }
        }

      
        async Task ExecuteloginWithTwiterCommand()
        {
            try
            {

           
           // Twitter sign-in pushes onto the current navigation stack, so it needs MainPage to be
           // a NavigationPage.
           await Application.Current.MainPage.Navigation.PushAsync(new LoginTwiterPage());
            }
            catch (Exception ex)
            {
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
        /// Permite loguarse con google 
        /// </summary>
        public Command LoginWithGoogleCommad
        {
            get
            {
                return loginWithGoogleCommad ??
                    (loginWithGoogleCommad = new Command(async () => await ExecuteLoginWithGoogleCommadd(), () => { return !IsBusy; }));
            }
        }

        async Task ExecuteLoginWithGoogleCommadd()
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new LoginGooglePage());
            }
            catch (Exception ex)
            {
                
           
            }
        }
        /// <summary>
        /// Ejcuta el metodo de login con facebook
        /// </summary>
        /// <returns></returns>
        async Task ExecuteloginWithFacebookCommad()
        {
            try
            {
                //Consulto en Akavache si existe un token de session de facebook
                var keysblobcache = await BlobCache.Secure.GetAllKeys();


                // Only the presence of the "tokenfacebook" key in the secure cache is checked; its
                // value and expiry are not read.
                if (!keysblobcache.Contains("tokenfacebook"))//Valido que si no hay una token de session
                {
                    await navigationServices.NavigateToFacebookPageAuth();
                }


                else
                {
                    // Replacing MainPage drops the login page and its navigation stack, so Back
                    // cannot return here.
                    Application.Current.MainPage = new MasterPage();
                }



            }
            catch (Exception ex)
            {
            }


        }
        #region navigation

        /// <summary>
        /// Ir a la ventana para recuerar el la clave de acceso
        /// </summary>
        public Command GotoRecoverPageCommad { get; }


        /// <summary>
        /// ejecuto el la redireccion a la peticion de recuperar la clave
        /// </summary>
        private async void ExecuteGotoRecoverPageCommad()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new RecoverPasswordPage());
        }

        /// <summary>
        /// Da accceso al login para
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }




        /// <summary>
        /// Ir a la ventana de registro del usuario
        /// </summary>
        public Command GotoRegisterPageCommad { get; }




        #endregion


        /// <summary>
        /// Valida si ya ha laguea y le da acceso 
        /// </summary>
        /// <returns></returns>
        async Task ExecuteGotoHomePage()
        {
            try
            {
                // IsVisible goes false while the request runs and returns to true in the finally
                // block, even on the early validation and connectivity returns.
                IsBusy = true;
                IsVisible = false;
                // Empty fields are rejected before connectivity is checked, so the user sees the
                // field message first.
                if (!ValidatorField())
                {
                    await dialogService.ShowMessage("Mensaje", "Todos los campos son obligatorios");
                    return;
                }
                
                

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await dialogService.ShowMessage("Mensaje", "No hay internet verifique su conexion");
                    return;
                }

                // The email is lower-cased and trimmed so the same account matches however it was
                // typed; the password is sent exactly as entered.
                var setItem = new
                {

                    email = Email.ToLower().Trim(),
                    password = Password,
                };

                var dataLogin = JsonConvert.SerializeObject(setItem);




                var dataFromRequest = await miratixApiClient.PostForm(
                            dataLogin, "/auth/login");





                // PostForm leaves the code empty when the login fails; the warning ends the login
                // before anything is parsed or saved.
                if (string.IsNullOrEmpty(AppCommonData.response_code))
                {
                    await dialogService.ShowMessage("Mensaje", "Verifique los datos introducidos.");
                    return;
                }

                // A null or malformed result throws here or on the property reads below, and the
                // catch ends the login with its message.
                var ResponseLogin = JsonConvert.DeserializeObject<Anonimus>(dataFromRequest);


                
                // The credentials are stored as entered, not in the lower-cased form sent to the
                // server.
                await BlobCache.Secure.SaveLogin(Email, Password);


                // The session is saved under "UserAuth" with this device's id and the returned
                // auth token, not the device value the API returned.
                await BlobCache.Secure.InsertObject("UserAuth", new Anonimus
                {

                    user = new Anonimus.User
                    {
                        id = ResponseLogin.user.id,
                        name = ResponseLogin.user.name,
                        email = Email,
                        province_id= ResponseLogin.user.province_id,
                        device = AppCommonData.device_id,
                        token = ResponseLogin.auth_token,
                        avatar_url = ResponseLogin.user.avatar_url
                    }


                });




                AppCommonData.user_mame = ResponseLogin.user.name;
                AppCommonData.email_user = Email;


                // Convert.ToInt32 returns 0 when province_id is null and throws when it is not
                // numeric.
                AppCommonData.id_province_user = Convert.ToInt32(ResponseLogin.user.province_id);


                // The device value from the API is compared against this device before the session
                // flags are written.
                await CheckTokenUser(ResponseLogin.user.device);
                // These flags must be written before SetHomePage so the home flow reads a
                // signed-in, not-logged-out state.
                await BlobCache.LocalMachine.InsertObject("PressGetOut", false);
                await BlobCache.LocalMachine.InsertObject("exisUserAuth", true);
                navigationServices.SetHomePage();
                

            }
            catch (Exception ex)
            {
                await dialogService.ShowMessage("Mensaje", "Inconveniente al conectarse al servidor");
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
            }

        }

        #endregion


        #region properation

        /// <summary>
        /// Para ingresar en la ventana de login
        /// </summary>
        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
                RaisePropertyChanged("Email");
            }
        }


        string password, email;

        /// <summary>
        /// Para ingresar en la ventana de contraseña en la ventana de login
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// True only when both Email and Password are non-null and non-empty; whitespace alone
        /// passes.
        /// </summary>
        private bool ValidatorField()
        {
            if (string.IsNullOrEmpty(Email))
            {
                return false;
            }
            if (string.IsNullOrEmpty(Password))
            {
                return false;
            }
            return true;

        }

        #endregion

        Command gotoHomePage;
        /// <summary>
        /// Respresenta el command desde la vista para realizar el login
        /// </summary>
        public Command GotoHomePage
        {
            get
            {
                return gotoHomePage ??
                    (gotoHomePage = new Command(async () => await ExecuteGotoHomePage(), () => { return !IsBusy; }));
            }
        }


        /// <summary>
        /// Validar el estado del token del dispositivo frente al que devuelve la api
        /// </summary>
        /// <param name="deviceUserFromApi"></param>
        async Task CheckTokenUser(string deviceUserFromApi)
        {
            try
            {
                // && binds tighter than ||, so any non-empty API value enters the block even when
                // the local device id is empty.
                if (!string.IsNullOrEmpty(deviceUserFromApi) || !string.IsNullOrWhiteSpace(deviceUserFromApi) && !string.IsNullOrEmpty(AppCommonData.device_id))
                {
                    if (deviceUserFromApi != AppCommonData.device_id)
                    {

                        string devicedata = JsonConvert.SerializeObject(new
                        {
                            Email_Profile = AppCommonData.device_id,
                        });
                    }
                }

            }
            catch (Exception e)
            {

                var message = "No se pudo revisar el token ";
                var properties = new Dictionary<string, string> { { "Time", DateTime.UtcNow.ToString() } };
                var measurements = new Dictionary<string, double> { { "value", 2.5 } };
                
                // The failure is reported as a HockeyApp event with the UTC time and a fixed
                // measurement of 2.5.
                MetricsManager.TrackEvent(message, properties, measurements);
            }
            
            
          
        }
        /// <summary>
        /// Establecer eml email si se habia logueado anteriormente
        /// </summary>
        private async void SetDefaulEmailLastUserLogin()
        {
            try
            {
                var usersaved = await BlobCache.Secure.GetObject<Anonimus>("dataUser");
                // The saved email is trimmed and lower-cased to match the form sent at login.
                Email = usersaved.user.email.Trim().ToLower();

            }
            catch (KeyNotFoundException ex)
            {

            }

            catch (Exception ex)
            {
            }
        }
    }

}
