/*
 * Registers the device as an anonymous user for the chosen province, then switches to the home
 * page. The command checks connectivity and a non-empty SelectText, then looks the province up by
 * name. It posts a signup body to "/signup" and parses the reply. It stores the province id and
 * user name in AppCommonData and caches a login flag and the user in BlobCache before calling
 * SetHomePage. Every exit, early returns included, passes through the finally that restores IsBusy
 * and IsVisible.
 */
using ZenlaDor.Services;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ZenlaDor.Models;
using Akavache;
using System.Reactive.Linq;

namespace ZenlaDor.ViewModels
{

    public class AvoidRegisterPageViewModel : BaseViewModel
    {
        #region Atributos Privados
        private NavigationServices navigationService;
        private MiratixApiClient miratixApiClient;
        private DialogService dialogService;
        #endregion

        #region Atributos Globales
        public string ProvinceName { get; set; }
        #endregion

        #region Constructores
        public AvoidRegisterPageViewModel(Page page) : base(page)
        {
            Title = "Seleciona tu provincia";
            this.miratixApiClient = new MiratixApiClient();
            this.navigationService = new NavigationServices();
            this.dialogService = new DialogService();
        }
        #endregion

        #region Propiedades a utilizar
        private string selectText;
        /// <summary>
        /// Holds the province name the command looks up. A null or empty value stops at the
        /// "Selecione una provincia" message without any network call.
        /// </summary>
        public string SelectText
        {
            set
            {
                selectText = value;
                RaisePropertyChanged(nameof(SelectText));
            }
            get => selectText;
        }
        private Command goToHomePageCommad;
        public Command GoToHomePageCommad
        {
            get => goToHomePageCommad ?? (goToHomePageCommad = new Command(async () => await ExecuteGoToHomePageCommad()));
        }
        #endregion
        #region metodos
        private async Task ExecuteGoToHomePageCommad()
        {
            try
            {
                // IsBusy and IsVisible are set before the connectivity check, so early returns
                // still reach the finally that restores them.
                IsBusy = true;
                IsVisible = false;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await dialogService.ShowMessage("Mensaje", "No hay internet verifique su conenxion");
                    return;
                }

                if (!string.IsNullOrEmpty(SelectText))
                {

                    // The lookup returns raw text. A null result shows the "Error" message and
                    // nothing is posted.
                    string stringResult = await miratixApiClient.GetProviceByName(SelectText);

                    if (stringResult != null)
                    {
                        // Assumes the province lookup returns a JSON array whose first element has
                        // an integer "id"; an empty array throws and the catch tells the user.
                        var jsonArray = (JArray)JsonConvert.DeserializeObject(stringResult);
                        // Serialises to a {"user":{...}} body whose password is the trimmed device
                        // id and whose province_id is the first match's "id".
                        var anonimus = new
                        {
                            user = new
                            {
                                name = "anonimus",
                                lastname = "anónimo",
                                login = "anonimus",
                                password = AppCommonData.device_id.Trim(),
                                role = "user",
                                province_id = jsonArray[0].Value<int>("id")
                            }
                        };
                        var stringJson = JsonConvert.SerializeObject(anonimus);

                        var result = await miratixApiClient.PostForm(stringJson, "/signup");
                        // Success is judged by AppCommonData.response_code, not by result, and a
                        // null code stops before the reply is parsed.
                        if (AppCommonData.response_code == null)
                        {
                            await dialogService.ShowMessage("Mensaje", "Verifique los datos introducidos.");
                            return;
                        }
                        var anonimusObj = JsonConvert.DeserializeObject<Anonimus>(result);
                        // province_id arrives as a string, so " 7 " becomes 7. Non-numeric text
                        // throws a FormatException, which the outer catch turns into the "Error"
                        // message.
                        AppCommonData.id_province_user = System.Convert.ToInt32(anonimusObj.user.province_id.Trim());
                        AppCommonData.user_mame = anonimusObj.user.name;
                        await BlobCache.LocalMachine.InsertObject<bool>("IsAnmymousUserLogin", true);
                        // The secure cache keeps the server's id and province, the device id, and
                        // the literal "anonimus" as password, not the device id sent at signup.
                        await BlobCache.Secure.InsertObject<Anonimus>("AnonymousUser", new Anonimus
                        {
                            user = new Anonimus.User
                            {
                                province_id = anonimusObj.user.province_id,
                                id = anonimusObj.user.id,
                                device = AppCommonData.device_id,
                                name = anonimusObj.user.name,
                                password = "anonimus"
                            }
                        });
                         // SetHomePage is called without await, and this is the only path that
                         // leaves the page.
                         navigationService.SetHomePage();
                    }
                    else
                    {
                        await dialogService.ShowMessage("Error", "Intentelo nuevamente mas tarde");

                    }

                }
                else
                {
                    await dialogService.ShowMessage("Mensaje", "Selecione una provincia porfavor");
                }
            }
            catch (System.Exception)
            {
                await dialogService.ShowMessage("Error", "Intentelo nuevamente mas tarde");
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
            }

        }

        #endregion

    }
}
