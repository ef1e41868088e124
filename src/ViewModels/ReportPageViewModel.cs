/*
 * Lets a signed-in user send a citizen report. A photo picked from the device is kept as base64
 * text, and the send command posts it to the reports endpoint with the typed description, the
 * user's id and the current location. The constructor sets the camera icon and its 30 by 30 size,
 * then starts GetTokenUserLogin, which may move an anonymous user away from this page. Sending
 * looks up the user id by email first, then asks for a position, and uses fixed coordinates when
 * no position is returned or the request for one throws.
 */
using System;
using System.Threading.Tasks;
using ZenlaDor.Services;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Akavache;
using ZenlaDor.Views;
using System.Reactive.Linq;

namespace ZenlaDor.ViewModels
{
    public class ReportPageViewModel : BaseViewModel
    {
        DialogService dialogService;
        MiratixApiClient miratixApiClient;
        NavigationServices navigationServices;
        /// <summary>
        /// Set by the pick command from the chosen photo's bytes. It stays null until a photo is
        /// picked; until then the report carries only the data-URI prefix.
        /// </summary>
        string base64String;

        public ReportPageViewModel(Page page) : base(page)
        {
            Title = "Reporte ciudadano";
            dialogService = new DialogService();
            miratixApiClient = new MiratixApiClient();
            navigationServices = new NavigationServices();
            ShowMasterPage = new Command(ExecuteShowMasterPage);
            // A string converts implicitly to a file-based ImageSource, so the view shows the
            // camera icon until a picked photo replaces it.
            ImageSet = "ic_camara.png";
            IsEnable = true;
            HeightRequest = 30;
            WidthRequest = 30;
            // This is async void, so the constructor does not wait for the stored flags to be read
            // or for the prompt to close.
            GetTokenUserLogin();
        }

        void ExecuteShowMasterPage()
        {
            App.Master.IsPresented = true;
        }

        public Command ShowMasterPage { get; }
        Command pickAPictureCommand;

        public Command PickAPictureCommand
        {
            get { return pickAPictureCommand ?? (pickAPictureCommand = new Command(async () => await ExecutePickAPictureCommand())); }
        }

        Command sendPictureCommand;

        public Command SendPictureCommand
        {
            get { return sendPictureCommand ?? (sendPictureCommand = new Command(async () => await ExecuteSendPictureCommandCommand())); }
        }

        ImageSource imageSet;

        public ImageSource ImageSet
        {
            get { return imageSet; }
            set
            {
                imageSet = value;
                RaisePropertyChanged("ImageSet");
            }
        }

        int widthRequest;

        public int WidthRequest
        {
            get { return widthRequest; }
            set
            {
                widthRequest = value;
                RaisePropertyChanged("WidthRequest");
            }
        }

        int heightRequest;

        public int HeightRequest
        {
            get { return heightRequest; }
            set
            {
                heightRequest = value;
                RaisePropertyChanged("HeightRequest");
            }
        }

        string descriptionReport;

        public string DescriptionReport
        {
            get { return descriptionReport; }
            set
            {
                descriptionReport = value;
                RaisePropertyChanged("DescriptionReport");
            }
        }

        bool isEnable;

        public bool IsEnable
        {
            get { return isEnable; }
            set
            {
                isEnable = value;
                RaisePropertyChanged("IsEnable");
            }
        }
        private async Task ExecuteSendPictureCommandCommand()
        {
            IsVisible = false;
            IsBusy = true;
            var locating = false;
            try
            {
                // The report needs the server's user id, fetched here by the stored email. The
                // response is parsed as a JSON array and the first element's "id" is used. An
                // empty array therefore throws when result[0] is read below, outside the location
                // step, and ends in the connection-error message.
                var bodyJson = JsonConvert.SerializeObject(new { email = AppCommonData.email_user });
                var responseUserId = await miratixApiClient.PostFormEspecial("/users/by_email", bodyJson);
                JArray result = (JArray)JsonConvert.DeserializeObject(responseUserId);

                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;
                // The locating flag is true only around GetPositionAsync, which waits at most 4000
                // ms (4 seconds) with a desired accuracy of 50. Only exceptions thrown while it is
                // true reach the filtered catch.
                locating = true;
                var position = await locator.GetPositionAsync(timeoutMilliseconds: 4000);
                locating = false;

                // A null position is treated like a failed fix: the report goes out with the fixed
                // coordinates, and the return skips the located branch below.
                if (position == null)
                {
                    if (!String.IsNullOrEmpty(DescriptionReport))
                    {
                        // The date field is today's local date at midnight. image_base64 is the
                        // data-URI prefix followed by the stored base64 text.
                        var jsonReport = JsonConvert.SerializeObject(new { user_id = result[0].Value<string>("id"), name = AppCommonData.user_mame, email = AppCommonData.email_user, lat = -40.0, lng = -10.0, description = DescriptionReport, date = DateTime.Now.Date, image_base64 = "data:image/png;base64," + base64String });
                        var response = await miratixApiClient.PostReport(jsonReport, "/reports");

                        // A null response shows nothing and the user stays on this page. Only a
                        // non-null response thanks the user and goes home.
                        if (response != null)
                        {
                            await dialogService.ShowMessage("Mensaje", "Gracias!. Hemos recibido su reporte, será atendido a la brevedad.");
                            navigationServices.SetHomePage();
                        }
                    }
                    else
                    {
                        await dialogService.ShowMessage("Mensaje", "Describa el problema por favor..");
                    }
                    return;
                }
                if (!String.IsNullOrEmpty(DescriptionReport))
                {
                    var jsonReport = JsonConvert.SerializeObject(new { user_id = result[0].Value<string>("id"), name = AppCommonData.user_mame, email = AppCommonData.email_user, lat = position.Latitude, lng = position.Longitude, description = DescriptionReport, date = DateTime.Now.Date, image_base64 = "data:image/png;base64," + base64String });
                    var response = await miratixApiClient.PostReport(jsonReport, "/reports");

                    if (response != null)
                    {
                        await dialogService.ShowMessage("Mensaje", "Gracias!. Hemos recibido su reporte, será atendido a la brevedad.");
                        navigationServices.SetHomePage();
                    }
                }
                else
                {
                    await dialogService.ShowMessage("Mensaje", "Describa el problema por favor..");
                }
            }
            // Only a failed location fix is retried here with the fixed coordinates; a failed user
            // lookup or report post is not repeated, the user is told instead.
            catch (Exception es) when (locating)
            {
                // The lookup is repeated because the result from the try block is out of scope
                // here. It ran before locating was set, so it had already succeeded once.
                var bodyJson = JsonConvert.SerializeObject(new { email = AppCommonData.email_user });
                var responseUserId = await miratixApiClient.PostFormEspecial("/users/by_email", bodyJson);
                JArray result = (JArray)JsonConvert.DeserializeObject(responseUserId);


                if (!String.IsNullOrEmpty(DescriptionReport))
                {
                    var jsonReport = JsonConvert.SerializeObject(new { user_id = result[0].Value<string>("id"), name = AppCommonData.user_mame, email = AppCommonData.email_user, lat = -40.0, lng = -10.0, description = DescriptionReport, date = DateTime.Now.Date, image_base64 = "data:image/png;base64," + base64String });
                    var response = await miratixApiClient.PostReport(jsonReport, "/reports");

                    if (response != null)
                    {
                        await dialogService.ShowMessage("Mensaje", "Gracias!. Hemos recibido su reporte, será atendido a la brevedad.");
                        navigationServices.SetHomePage();
                    }
                }
                else
                {
                    await dialogService.ShowMessage("Mensaje", "Describa el problema por favor..");
                }

            }
            catch (Exception)
            {
                // Every other failure lands here: a failed user lookup, an empty lookup result, or
                // a report post that throws.
                await dialogService.ShowMessage("Mensaje", "Inconveniente al conectarse al servidor");
            }
            finally
            {
                // This runs on every path, including the early return above, so the view is always
                // re-enabled.
                IsVisible = true;
                IsBusy = false;


            }

        }

        private async Task ExecutePickAPictureCommand()
        {
            await CrossMedia.Current.Initialize();

            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await dialogService.ShowMessage("Mensaje", "No se pueden haceder a las fotos tiene que permitilo");
                    return;
                }

                var file = await CrossMedia.Current.PickPhotoAsync();

                // A null file means no photo was chosen. The earlier image and base64 text stay as
                // they were.
                if (file == null)
                {
                    return;
                }
                // Two streams are opened. This one is read into bytes for the report. The image
                // source opens its own stream when the view loads the image and disposes the file
                // afterwards, so reading this stream does not leave the displayed one at its end.
                var stream = file.GetStream();
                ImageSet = ImageSource.FromStream(() =>
                {
                    var s = file.GetStream();
                    file.Dispose();
                    return s;
                });

                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, Convert.ToInt32(stream.Length));
                stream.Dispose();
                // Base64 text is about four thirds the size of the bytes; a 3,000-byte photo
                // becomes 4,000 characters.
                base64String = Convert.ToBase64String(bytes);
   
                await dialogService.ShowMessage("Mensaje", "Imagen Tomada Correctamente");

            }
            catch (Exception ex)
            {
            }

        }

        private async void GetTokenUserLogin()
        {

            // Four cached flags are read from Akavache's LocalMachine store. Only the anonymous
            // flag decides what happens below; a user who is not anonymous is left on the page.
            var isAnonymousUser = await Akavache.BlobCache.LocalMachine.GetObject<bool>("IsAnmymousUserLogin");
            var isFBUser = await Akavache.BlobCache.LocalMachine.GetObject<bool>("IsFacebookUser");
            var isGoogleUser = await Akavache.BlobCache.LocalMachine.GetObject<bool>("IsGoogleUser");
            var isTwitterUser = await Akavache.BlobCache.LocalMachine.GetObject<bool>("IsTwiterUser");

            if (isAnonymousUser)
            {
                // DisplayAlert returns true for "Ok, registrar" and false for "No gracias".
                var answer = await page.DisplayAlert("Mensaje", "Para poder enviar un reporte necesitas iniciar sesion con una red social", "Ok, registrar", "No gracias");
                if (answer)
                {
                    // The stored flag is set to false before the welcome page replaces the main
                    // page, so later reads of it give false until it is set again.
                    await Akavache.BlobCache.LocalMachine.InsertObject<bool>("IsAnmymousUserLogin", false);
                    Application.Current.MainPage = new NavigationPage(new WelcomePage());
                    return;

                }
                else
                {
                    // Declining moves to the home page, so an anonymous user does not stay on the
                    // report page.
                    navigationServices.SetHomePage();
                }

            }

        }


    }
}
