/*
 * Restores a saved login at launch and sends the user to the main screen, or to an alert or notice
 * detail page when a notification id is pending. OnStart first makes sure four login-flag keys
 * exist in BlobCache.LocalMachine. It then reads them and picks one KeepSession method based on
 * the flag and on AppCommonData.Notification_id_alert or Notification_id_aviso. Each KeepSession
 * method loads an Anonimus record from BlobCache.Secure under a per-provider key, copies its data
 * into AppCommonData, starts CheckTokenUser and swaps MainPage for a MasterPage. CheckTokenUser
 * sends the current device id to the server when it differs from the stored one.
 */
using ZenlaDor.Models;
using ZenlaDor.Services;
using ZenlaDor.Views;
using Akavache;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;


namespace ZenlaDor
{
    public partial class App : Application
    {
        /// <summary>
        /// The KeepSession methods read this right after MainPage becomes a new MasterPage, to push
        /// detail pages onto Master.Detail. It must refer to that new page by then; if it is still
        /// null, the push throws and their catch drops it.
        /// </summary>
        public static MasterPage Master { get; internal set; }

        /// <summary>
        /// Server client used in this class only by CheckTokenUser, for the by-email lookup and the
        /// device PUT.
        /// </summary>
        private readonly MiratixApiClient miratixApiClient;
        private readonly DialogService dialogService;
        /// <summary>
        /// Set in the constructor so other code can reach the running App, for example to call
        /// NavigateToMaster.
        /// </summary>
        public static App Instance;

        private readonly NavigationServices navigationServices;

        /// <summary>
        /// Shows AddProvincePage inside a NavigationPage, so it gets a navigation stack.
        /// NavigateToMaster instead installs a bare MasterPage.
        /// </summary>
        public void NavigateToMainPage()
        {
            MainPage = new NavigationPage(new AddProvincePage());
        }

        public void NavigateToMaster()
        {
            MainPage = new MasterPage();
        }

        public App()
        {
            
            miratixApiClient = new MiratixApiClient();
            dialogService = new DialogService();

            // Akavache needs ApplicationName set before any cache is first used, so this comes
            // before every BlobCache access in the class.
            BlobCache.ApplicationName = "AvakacheSample";
            Instance = this;

            navigationServices = new NavigationServices();
            InitializeComponent();

            // A LoandingPage stays on screen until OnStart replaces MainPage with the page for the
            // restored session.
            SetMainPage();
        }

        public void SetMainPage()
        {
            MainPage = new NavigationPage(new LoandingPage());
        }

        /// <summary>
        /// Both lifecycle hooks are empty: nothing is saved or refreshed when the app goes to the
        /// background or returns.
        /// </summary>
        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }



        /// <summary>
        /// Alert-notification variant of KeepSessionAnonymous: it restores the anonymous session,
        /// then pushes AlertDetailPage for the given id on top of the new MasterPage. Unlike the
        /// notice variant, it leaves AppCommonData.email_user untouched.
        /// </summary>
        public async void KeepSessionAnonymousWithIdNotification(string id)
        {
            // Any failure lands in the empty catch and the earlier page stays. Failures include a
            // missing AnonymousUser key, a null user, or an id that is not a number.
            try
            {
                //Tomamos todos los datos de la cuenta anonima


                var AnonimusUserDB = await BlobCache.Secure.GetObject<Anonimus>("AnonymousUser");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(AnonimusUserDB.user.province_id);

                AppCommonData.user_mame = AnonimusUserDB.user.name;

               
                // CheckTokenUser is async void and is not awaited, so the device check runs on
                // while the page switch below goes ahead; its own errors are handled inside it.
                this.CheckTokenUser(AnonimusUserDB.user.device);


                this.MainPage = new MasterPage();
                // Convert.ToInt32 turns "57" into 57 and null into 0. Text that is not a number
                // throws FormatException, and the MasterPage then stays without the detail page.
                await Master.Detail.Navigation.PushAsync(new AlertDetailPage(Convert.ToInt32(id)));


            }
            catch (Exception ce)
            {

            }
        }

        /// <summary>
        /// Restores the anonymous session with no pending notification: it fills the province and
        /// name, starts the device check and shows MasterPage.
        /// </summary>
        public async void KeepSessionAnonymous()
        {
            try
            {
                //Tomamos todos los datos de la cuenta anonima


                var AnonimusUserDB = await BlobCache.Secure.GetObject<Anonimus>("AnonymousUser");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(AnonimusUserDB.user.province_id);

                AppCommonData.user_mame = AnonimusUserDB.user.name;


                this.CheckTokenUser(AnonimusUserDB.user.device);


                //Redirigimos a la principal
                this.MainPage = new MasterPage();

            }
            catch (Exception ce)
            {

            }
        }



        /// <summary>
        /// Launch entry point. InicializacionControlsValues is awaited outside the try, so the four
        /// flag reads below can rely on their keys existing; an error while creating them is not
        /// handled by this method's catch.
        /// </summary>
        protected override async void OnStart()
        {
            await this.InicializacionControlsValues();

            try
            {
                //Revisamos si estamos accesiendo a la cuenta anonima
                var isAnonymousUser = await BlobCache.LocalMachine.GetObject<bool>("IsAnmymousUserLogin");

                // Each flag is read on its own, and more than one may be true; the if-chains below
                // then decide which provider wins.
                bool isFacebookUser = await BlobCache.LocalMachine.GetObject<bool>("IsFacebookUser");

                bool IsGoogleuser = await BlobCache.LocalMachine.GetObject<bool>("IsGoogleUser");

                bool IsTwiterUser = await BlobCache.LocalMachine.GetObject<bool>("IsTwiterUser");


                // A pending alert id is handled before a notice id, with provider order Facebook,
                // anonymous, Google, Twitter. The id is cleared right after its method starts,
                // because that method already got it as an argument, so a later OnStart does not
                // reopen it. If no flag is true, nothing is cleared and control falls through to
                // the checks below.
                if (!String.IsNullOrEmpty(AppCommonData.Notification_id_alert))
                {

                    if (isFacebookUser)
                    {
                        this.KeepSessionUserAuthFacebookWithIdNotification(AppCommonData.Notification_id_alert);
                        AppCommonData.Notification_id_alert = null;
                        return;
                    }
                    else if (isAnonymousUser)
                    {
                        this.KeepSessionAnonymousWithIdNotification(AppCommonData.Notification_id_alert);

                        AppCommonData.Notification_id_alert = null;
                        return;
                    }
                    else if (IsGoogleuser)
                    {
                        this.KeepSessionUserAuthGoogleWithIdNotification(AppCommonData.Notification_id_alert);
                        AppCommonData.Notification_id_alert = null;
                        return;
                    }
                    else if (IsTwiterUser)
                    {
                        this.KeepSessionUserAuthTwiterWithIdNotification(AppCommonData.Notification_id_alert);
                        AppCommonData.Notification_id_alert = null;
                        return;
                    }

                }

                // Notice ids are handled the same way, but the provider order here is Facebook,
                // Twitter, anonymous, Google.
                if (!String.IsNullOrEmpty(AppCommonData.Notification_id_aviso))
                {

                    if (isFacebookUser)
                    {
                        this.KeepSessionUserAuthFacebookWithIdNotificationAviso(AppCommonData.Notification_id_aviso);
                        AppCommonData.Notification_id_aviso = null;
                        return;
                    }
                    else if (IsTwiterUser)
                    {
                        this.KeepSessionUserAuthTwiterWithIdNotificationAviso(AppCommonData.Notification_id_aviso);
                        AppCommonData.Notification_id_aviso = null;
                        return;
                    }
                    else if (isAnonymousUser)
                    {
                        this.KeepSessionAnonymousWithIdNotificationAviso(AppCommonData.Notification_id_aviso);

                        AppCommonData.Notification_id_aviso = null;
                        return;
                    }
                    else if (IsGoogleuser)
                    {
                        this.KeepSessionUserAuthGoogleWithIdNotificationAviso(AppCommonData.Notification_id_aviso);
                        AppCommonData.Notification_id_aviso = null;
                        return;
                    }

                }

                // With no pending notification, the session of the first true flag is restored, in
                // the order Facebook, Twitter, anonymous, Google. When every flag is false, as
                // right after InicializacionControlsValues created them, WelcomePage is shown.
                if (isFacebookUser)
                {
                    this.KeepSessionUserAuthFacebook();
                }
                else if (IsTwiterUser)
                {
                    this.KeepSessionUserAuthTwiter();
                }
                else if (isAnonymousUser)
                {
                    this.KeepSessionAnonymous();
                }else if (IsGoogleuser)
                {
                    this.KeepSessionUserAuthGoogle();
                }
                else
                {
                    MainPage = new NavigationPage(new WelcomePage());
                }

            }
            catch (Exception ce)
            {

            }
        }



        /// <summary>
        /// Notice-notification variant for the anonymous account. Unlike the anonymous alert
        /// variant, it also copies the email, then pushes NoticeDetail for the id.
        /// </summary>
        private async void KeepSessionAnonymousWithIdNotificationAviso(string notificationIdAviso)
        {
            try
            {

                var AnonimusUserDB = await BlobCache.Secure.GetObject<Anonimus>("AnonymousUser");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(AnonimusUserDB.user.province_id);
                AppCommonData.user_mame = AnonimusUserDB.user.name;

                AppCommonData.email_user = AnonimusUserDB.user.email;


                this.CheckTokenUser(AnonimusUserDB.user.device);


                //Redirigimos a la principal

                this.MainPage = new MasterPage();
                await Master.Detail.Navigation.PushAsync(new NoticeDetail(Convert.ToInt32(notificationIdAviso)));

            }
            catch (Exception c)
            {

            }
        }


        /// <summary>
        /// The Twitter variants read the record stored under "UserAuthTwiter", deserialized as the
        /// same Anonimus type used for every provider. This one ends on NoticeDetail.
        /// </summary>
        private async void KeepSessionUserAuthTwiterWithIdNotificationAviso(string notificationIdAviso)
        {


            try
            {

                var UserAuthTwiter = await BlobCache.Secure.GetObject<Anonimus>("UserAuthTwiter");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(UserAuthTwiter.user.province_id);
                AppCommonData.user_mame = UserAuthTwiter.user.name;




                // Email must be set before CheckTokenUser runs: when the anonymous flag is false,
                // CheckTokenUser looks the account up on the server by this email.
                AppCommonData.email_user = UserAuthTwiter.user.email;


                this.CheckTokenUser(UserAuthTwiter.user.device);




                //Redirigimos a la principal

                this.MainPage = new MasterPage();
                await Master.Detail.Navigation.PushAsync(new NoticeDetail(Convert.ToInt32(notificationIdAviso)));



            }
            catch (Exception c)
            {

            }


        }

        /// <summary>
        /// Twitter alert variant: the same restore, then AlertDetailPage for the id.
        /// </summary>
        private async void KeepSessionUserAuthTwiterWithIdNotification(string notificationIdAlert)
        {


            try
            {

                var UserAuthTwiter = await BlobCache.Secure.GetObject<Anonimus>("UserAuthTwiter");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(UserAuthTwiter.user.province_id);
                AppCommonData.user_mame = UserAuthTwiter.user.name;




                AppCommonData.email_user = UserAuthTwiter.user.email;


                this.CheckTokenUser(UserAuthTwiter.user.device);




                //Redirigimos a la principal

                this.MainPage = new MasterPage();
                await Master.Detail.Navigation.PushAsync(new AlertDetailPage(Convert.ToInt32(notificationIdAlert)));



            }
            catch (Exception c)
            {

            }



        }



        /// <summary>
        /// Plain Twitter restore with no detail page pushed.
        /// </summary>
        private async void KeepSessionUserAuthTwiter()
        {


            try
            {

                var UserAuthTwiter = await BlobCache.Secure.GetObject<Anonimus>("UserAuthTwiter");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(UserAuthTwiter.user.province_id);
                AppCommonData.email_user = UserAuthTwiter.user.email;
                AppCommonData.user_mame = UserAuthTwiter.user.name;


                this.CheckTokenUser(UserAuthTwiter.user.device);




                //Redirigimos a la principal
                this.MainPage = new MasterPage();


            }
            catch (Exception c)
            {

            }


        }


        /// <summary>
        /// The Google variants use the "UserAuthGoogle" record; this one ends on AlertDetailPage.
        /// </summary>
        private async void KeepSessionUserAuthGoogleWithIdNotification(string notificationIdAlert)
        {

            try
            {

                var UserAuthGoogle = await BlobCache.Secure.GetObject<Anonimus>("UserAuthGoogle");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(UserAuthGoogle.user.province_id);
                AppCommonData.user_mame = UserAuthGoogle.user.name;




                AppCommonData.email_user = UserAuthGoogle.user.email;


                this.CheckTokenUser(UserAuthGoogle.user.device);




                //Redirigimos a la principal

                this.MainPage = new MasterPage();
                await Master.Detail.Navigation.PushAsync(new AlertDetailPage(Convert.ToInt32(notificationIdAlert)));



            }
            catch (Exception c)
            {

            }




        }

        
         

        /// <summary>
        /// Google notice variant, ending on NoticeDetail.
        /// </summary>
        private async void KeepSessionUserAuthGoogleWithIdNotificationAviso(string notificationIdAviso)
        {

            try
            {

                var UserAuthGoogle = await BlobCache.Secure.GetObject<Anonimus>("UserAuthGoogle");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(UserAuthGoogle.user.province_id);
                AppCommonData.user_mame = UserAuthGoogle.user.name;




                AppCommonData.email_user = UserAuthGoogle.user.email;


                this.CheckTokenUser(UserAuthGoogle.user.device);




                //Redirigimos a la principal

                this.MainPage = new MasterPage();
                await Master.Detail.Navigation.PushAsync(new NoticeDetail(Convert.ToInt32(notificationIdAviso)));



            }
            catch (Exception c)
            {

            }




        }


        /// <summary>
        /// Plain Google restore with no detail page pushed.
        /// </summary>
        private async void KeepSessionUserAuthGoogle()
        {

            try
            {

                var UserAuthGoogle = await BlobCache.Secure.GetObject<Anonimus>("UserAuthGoogle");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(UserAuthGoogle.user.province_id);
                AppCommonData.user_mame = UserAuthGoogle.user.name;




                AppCommonData.email_user = UserAuthGoogle.user.email;


                this.CheckTokenUser(UserAuthGoogle.user.device);




                //Redirigimos a la principal
                this.MainPage = new MasterPage();


            }
            catch (Exception c)
            {

            }



        }




        

        /// <summary>
        /// Facebook notice variant, reading the "UserAuthFacebook" record and ending on
        /// NoticeDetail.
        /// </summary>
        private async void KeepSessionUserAuthFacebookWithIdNotificationAviso(string notificationIdAviso)
        {

            try
            {



                var UserAuth = await BlobCache.Secure.GetObject<Anonimus>("UserAuthFacebook");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(UserAuth.user.province_id);
                AppCommonData.email_user = UserAuth.user.email;



                AppCommonData.user_mame = UserAuth.user.name;

                
                this.CheckTokenUser(UserAuth.user.device);




                //Redirigimos a la principal

                this.MainPage = new MasterPage();
                await Master.Detail.Navigation.PushAsync(new NoticeDetail(Convert.ToInt32(notificationIdAviso)));



            }
            catch (Exception c)
            {

            }
        }


        /// <summary>
        /// Facebook alert variant, ending on AlertDetailPage.
        /// </summary>
        private async void KeepSessionUserAuthFacebookWithIdNotification(string notificationIdAlert)
        {

            try
            {



                var UserAuth = await BlobCache.Secure.GetObject<Anonimus>("UserAuthFacebook");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(UserAuth.user.province_id);
                AppCommonData.email_user = UserAuth.user.email;



                AppCommonData.user_mame = UserAuth.user.name;


                this.CheckTokenUser(UserAuth.user.device);




                //Redirigimos a la principal

                this.MainPage = new MasterPage();
                Master.Detail.Navigation.PushAsync(new AlertDetailPage(Convert.ToInt32(notificationIdAlert)));



            }
            catch (Exception c)
            {

            }
        }



        /// <summary>
        /// Plain Facebook restore with no detail page pushed.
        /// </summary>
        private async void KeepSessionUserAuthFacebook()
        {


            try
            {



                var UserAuth = await BlobCache.Secure.GetObject<Anonimus>("UserAuthFacebook");

                //Cargamos las sesioens

                AppCommonData.id_province_user = Convert.ToInt32(UserAuth.user.province_id);
                AppCommonData.email_user = UserAuth.user.email;



                AppCommonData.user_mame = UserAuth.user.name;


                this.CheckTokenUser(UserAuth.user.device);




                //Redirigimos a la principal
                this.MainPage = new MasterPage();


            }
            catch (Exception c)
            {

            }


        }


       


        /// <summary>
        /// Sends the current device id to the server when it differs from the one saved with the
        /// account. deviceLocalDB is the stored value and AppCommonData.device_id the current one.
        /// The branch is chosen by the anonymous flag, not by which record the caller loaded.
        /// </summary>
        private async void CheckTokenUser(string deviceLocalDB)
        {

            try
            {




                //Revisamos si estamos accesiendo a la cuenta anonima
                var isAnonymousUser = await BlobCache.LocalMachine.GetObject<bool>("IsAnmymousUserLogin");
                // The stored anonymous record already carries the server user id, so no lookup is
                // needed on this path.
                if (isAnonymousUser)
                {
                    var AnonimusUserDB = await BlobCache.Secure.GetObject<Anonimus>("AnonymousUser");

                    // Goes on only when the stored device is neither empty nor whitespace and a
                    // current device id exists; if either is missing, nothing is sent.
                    if ((!String.IsNullOrEmpty(deviceLocalDB) && !(String.IsNullOrWhiteSpace(deviceLocalDB))) && (!String.IsNullOrEmpty(AppCommonData.device_id)))
                    {

                        // Example: stored "abc", current "xyz" and user id 42 give a PUT of
                        // {"device":"xyz"} to /users/42. Equal ids send nothing. The response is
                        // not read.
                        if ((deviceLocalDB != AppCommonData.device_id))
                        {
                            string devicedata = JsonConvert.SerializeObject(new { device = AppCommonData.device_id });
                            string iduser = "/users/" + AnonimusUserDB.user.id;
                            var responseDevice = await this.miratixApiClient.Put(devicedata, iduser);
                        }


                    }
                }
                else
                {
                    // Signed-in accounts are found by email with a body like {"email":"..."}. This
                    // POST is made on every call, even when the device ids turn out equal.
                    var bodyJson = JsonConvert.SerializeObject(new { email = AppCommonData.email_user });
                    var response = await miratixApiClient.PostFormEspecial("/users/by_email", bodyJson);
                    

                    // The response must be a JSON array: any other shape makes the cast throw, and
                    // an empty array makes o[0] throw, both ending in the catch below. Only the
                    // first match's id is used.
                    JArray o = (JArray)JsonConvert.DeserializeObject(response);

                    if ((!String.IsNullOrEmpty(deviceLocalDB) && !(String.IsNullOrWhiteSpace(deviceLocalDB))) && (!String.IsNullOrEmpty(AppCommonData.device_id)))
                    {

                        if ((deviceLocalDB != AppCommonData.device_id))
                        {
                            string devicedata = JsonConvert.SerializeObject(new { device = AppCommonData.device_id });
                            string iduser = "/users/" + o[0].Value<string>("id");
                            var responseDevice = await this.miratixApiClient.Put(devicedata, iduser);
                        }


                    }



                }


            }
            catch (Exception e) {

                // Every failure in the lookup ends here, reported as a HockeyApp event with the UTC
                // time and never retried. A failed update does not throw; it only leaves
                // AppCommonData.response_code null.
                var description = "No se pudo revisar el token ";

                var properties = new Dictionary<string, string>();
                properties.Add("Time", DateTime.UtcNow.ToString());

                // The measurement is a fixed 2.5 and does not come from the failure itself.
                var measurements = new Dictionary<string, double>();
                measurements.Add("value", 2.5);
                HockeyApp.MetricsManager.TrackEvent(description, properties, measurements);
            }




        }


        /// <summary>
        /// Creates each login-flag key with false when it is missing, so OnStart and CheckTokenUser
        /// can read them with GetObject&lt;bool&gt; without a missing-key error. Existing values
        /// are kept, so a saved login survives restarts.
        /// </summary>
        public async Task InicializacionControlsValues()
        {
            //revisamos si estan todas las key de pages

            var arrKey = await BlobCache.LocalMachine.GetAllKeys();
                                    

            if (!arrKey.Contains("IsAnmymousUserLogin"))
            {
                await BlobCache.LocalMachine.InsertObject<bool>("IsAnmymousUserLogin", false);
            }

            if (!arrKey.Contains("IsFacebookUser"))
            {
                await BlobCache.LocalMachine.InsertObject<bool>("IsFacebookUser", false);
            }

            if (!arrKey.Contains("IsGoogleUser"))
            {
                await BlobCache.LocalMachine.InsertObject<bool>("IsGoogleUser", false);
            }

            if (!arrKey.Contains("IsTwiterUser"))
            {
                await BlobCache.LocalMachine.InsertObject<bool>("IsTwiterUser", false);
            }
        }





    }
}
