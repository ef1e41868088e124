using ZenlaDor.Models;
using ZenlaDor.Services;
using System;
using System.Threading.Tasks;
using Akavache;
using Xamarin.Forms;
using Refit;
using Newtonsoft.Json;
using System.Reactive.Linq;
using Newtonsoft.Json.Linq;
using ZenlaDor.Views;

namespace ZenlaDor.ViewModels
{
	/// <summary>
	/// View model for choosing a province. It updates the signed-in user's province on the server,
	/// refreshes the cached profile, stores the province id in AppCommonData and navigates back.
	/// </summary>
	public class UpdateProfilePageViewModel : BaseViewModel
	{
        #region Services
        private MiratixApiClient miratixApiClient;
        private DialogService dialogService;
        private NavigationServices navigationServices;
        #endregion


        #region Atributospublic

        public string SelectText { get { return selectText;}set{selectText = value;RaisePropertyChanged("SelectText"); } }
        string selectText;
        #endregion

        #region Constructor

        /// <summary>
        /// Each instance creates its own API client, dialog and navigation services, so nothing is
        /// shared between pages.
        /// </summary>
        public UpdateProfilePageViewModel(Page page):base(page)
        {
            Title = "Actualizar perfil";
            miratixApiClient = new MiratixApiClient();
            this.dialogService = new DialogService();
            this.navigationServices = new NavigationServices();
        }
        #endregion


        #region Commands

        //Boton actualizar
        Command updateUserCommad;
        public Command UpdateUserCommad
        {
            get 
            {
                // The command is created on first access and reused afterwards, so bindings always
                // see the same instance.
                return updateUserCommad ??
                    (updateUserCommad = new Command(async () => 
                    {
                        await ExecuteUpdateUserCommad();
                    }));
            }
        }
        /// <summary>
        /// Anonymous users update the record whose id is in the cached "AnonymousUser" profile.
        /// Other users are first looked up by AppCommonData.email_user. Every exit path, including
        /// the early returns, goes through the finally block.
        /// </summary>
        async Task ExecuteUpdateUserCommad()
        {
            var provinceId = string.Empty;

            // These are set before the try so that the finally block can restore them on every
            // path.
            IsBusy = true;
            IsVisible = false;

            try
            {


                //obtenemos el tipo de usuario
                var IsAnmymousUserLogin = await BlobCache.LocalMachine.GetObject<Boolean>("IsAnmymousUserLogin");
                // With Akavache, a missing key makes GetObject fail. The catch below then ends the
                // command with its message.
                var IsFacebookUser = await BlobCache.LocalMachine.GetObject<Boolean>("IsFacebookUser");
                var IsGoogleUser = await BlobCache.LocalMachine.GetObject<Boolean>("IsGoogleUser");
                var IsTwiterUser = await BlobCache.LocalMachine.GetObject<Boolean>("IsTwiterUser");

                #region Operaciones



                ///Si es anonimo
                if (IsAnmymousUserLogin == true)
                {
                    //Obtenemos los datos del usario que inicio sesion
                    var anonimo = await BlobCache.Secure.GetObject<Anonimus>("AnonymousUser");

                    //Obtenemos el id de la entidad selecionada para que sea actualizado el usuario.
                    var responseProvince = await miratixApiClient.GetProviceByName(SelectText);
                    // Any JSON that is not an array makes this cast throw, which the catch below
                    // handles. The check covers a null result and a lookup that found no province.
                    var provinceJarray = (JArray)JsonConvert.DeserializeObject(responseProvince);
                    if (provinceJarray == null || provinceJarray.Count == 0)
                    {
                        await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
                        return;
                    }

                    //Obtenemos el id de la entidad
                    provinceId = provinceJarray[0].Value<string>("id");


                    //Serializamos el objeto
                    var province = new { user = new { province_id = provinceId } };
                    // The request body looks like {"user":{"province_id":"12"}}, with the id sent
                    // as a string.
                    var provinceString = JsonConvert.SerializeObject(province);


                    //Actualizamos la entidad seleccionada por meido del ID del usuario anonimo
                    var response = await miratixApiClient.Put(provinceString, "/users/" + anonimo.user.id);

                    //Verificamos que los datos no esten vacios y  guardamos localmente el nuevo id de provincia.
                    if (AppCommonData.response_code == null)
                    {

                        // The decision here rests on AppCommonData.response_code, not on the value
                        // returned by Put. That value is used only to rebuild the cached profile.
                        await dialogService.ShowMessage("Mensaje", "Verifique los datos introducidos.");
                        return;
                    }

                    //Guardamos en local el id de la provincia que eligio
                    var userInfoModelData = JsonConvert.DeserializeObject<UserModel>(response);
                    // This replaces the cached anonymous profile under the same key. province_id
                    // comes from the province lookup, not from the server response.
                    await BlobCache.Secure.InsertObject("AnonymousUser", new Anonimus()
                    {
                        user = new Anonimus.User
                        {
                            id = Convert.ToString(userInfoModelData.id),
                            name = userInfoModelData.name,
                            email = userInfoModelData.email,
                            province_id = provinceId,
                            device = AppCommonData.device_id,
                        }

                    });
                    //guardamos el  id de la provincia elegida
                    AppCommonData.id_province_user = Convert.ToInt32(provinceId);

                    // The return stops anonymous users from reaching the social-login path below.
                    await navigationServices.NavigationBack();
                    return;
                }


                ///Si no es anonimo actualizamos el id de la provincia
                var bodyJson = JsonConvert.SerializeObject(new { email = AppCommonData.email_user });
                // The email is sent as {"email":"..."}. The user id used by the PUT below is read
                // from the first element of the array that comes back.
                var responseUserObjectData = await miratixApiClient.PostFormEspecial("/users/by_email", bodyJson);

                var responseData = (JArray)JsonConvert.DeserializeObject(responseUserObjectData);


                //Obtenemos el id de la entidad selecionada para que sea actualizado el usuario.
                var responseProvinceObject = await miratixApiClient.GetProviceByName(SelectText);
                var provinceJarrayOtrherUser = (JArray)JsonConvert.DeserializeObject(responseProvinceObject);

                // As in the anonymous branch, a null or empty result is handled here. A non-array
                // response throws inside the cast.
                if (provinceJarrayOtrherUser == null || provinceJarrayOtrherUser.Count == 0)
                {
                    await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
                    return;
                }

                //Obtenemos el id de la entidad
                provinceId = provinceJarrayOtrherUser[0].Value<string>("id");


                //Serializamos el objeto
                var province2 = new { user = new { province_id = provinceId } };
                var provinceString2 = JsonConvert.SerializeObject(province2);

                //Actualizamos la entidad seleccionada por meido del ID del usuario.
                var response2 = await miratixApiClient.Put(provinceString2, "/users/" + responseData[0].Value<int>("id"));

                //Verificamos que los datos no esten vacios y guardamos localmente el nuevo id de provincia
                if (AppCommonData.response_code == null)
                {

                    await dialogService.ShowMessage("Mensaje", "Verifique los datos introducidos.");
                    return;
                }

                //Guardamos en local el id de la provincia que eligio
                var userInfoModelData2 = JsonConvert.DeserializeObject<UserModel>(response2);


                #region Opciones
                //facebook
                if (IsFacebookUser == true)
                {
                    //rellenamos el objeto anonimo con los datos reales del usuario
                    await BlobCache.Secure.InsertObject("UserAuthFacebook", new Anonimus()
                    {
                        user = new Anonimus.User
                        {
                            id = Convert.ToString(userInfoModelData2.id),
                            name = userInfoModelData2.name,
                            email = userInfoModelData2.email,
                            province_id = provinceId,
                            device = AppCommonData.device_id,
                            avatar_url = userInfoModelData2.avatar_url
                        }

                    });
                    //guardamos el nuevo id de la provincia
                    AppCommonData.id_province_user = Convert.ToInt32(provinceId);
                    // Convert.ToInt32 above throws on a non-numeric id. In that case the cache has
                    // already been written but navigation does not happen.
                    await navigationServices.NavigationBack();
                }
                if (IsTwiterUser == true)
                {
                    //guardamos los datos en local en el objeto anonimo
                    await BlobCache.Secure.InsertObject("UserAuthTwiter", new Anonimus()
                    {
                        user = new Anonimus.User
                        {
                            id = Convert.ToString(userInfoModelData2.id),
                            name = userInfoModelData2.name,
                            email = userInfoModelData2.email,
                            province_id = provinceId,
                            device = AppCommonData.device_id,
                            avatar_url = userInfoModelData2.avatar_url
                        }

                    });

                    //guardamos en local el nuevo id de provincia
                    AppCommonData.id_province_user = Convert.ToInt32(provinceId);
                    await navigationServices.NavigationBack();
                }
                if (IsGoogleUser == true)
                {
                    //rellenamos el objeto anonimo con los datos del usuario
                    await BlobCache.Secure.InsertObject("UserAuthGoogle", new Anonimus()
                    {
                        user = new Anonimus.User
                        {
                            id = Convert.ToString(userInfoModelData2.id),
                            name = userInfoModelData2.name,
                            email = userInfoModelData2.email,
                            province_id = provinceId,
                            device = AppCommonData.device_id,
                            avatar_url = userInfoModelData2.avatar_url
                        }

                    });
                    //guardamos en local el nuevo id de provpoincia
                    AppCommonData.id_province_user = Convert.ToInt32(provinceId);
                    await navigationServices.NavigationBack();

                }

                #endregion


                #endregion

                #region Class
                    // These lines are reached only when no early return or exception occurred.
                    responseData = null;
                    provinceJarrayOtrherUser = null;
                    response2 = null;
                    userInfoModelData2 = null;
                #endregion

            }
            catch(Exception)
            {
                // Every exception ends the command with this message. The finally block still
                // restores the busy and visibility state.
                await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
                return;
            }
            finally
            {
                //Manipulamos el indicador de actividf
                IsBusy = false;
                IsVisible = true;
            }



        }
        #endregion
    }
}
