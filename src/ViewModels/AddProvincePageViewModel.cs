/*
 * A view model for a page where a user who signed up with a social network picks a province before
 * the account is created. Its command reads the account type from the secure cache, loads the
 * matching saved profile from the local cache, and passes it to one of three registration methods.
 * Each method looks up the province by SelectText and posts a signup body built from the profile,
 * the shared social token and the device id. It then stores the credentials and a user record in
 * the caches, sets shared AppCommonData fields and switches to the home page. SelectText must hold
 * the province name before the command runs, because all three lookups read it.
 */
namespace ZenlaDor.ViewModels
{
	using ZenlaDor.Models;
	using ZenlaDor.Services;
	using ZenlaDor.Views;
	using Akavache;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Plugin.Connectivity;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reactive.Linq;
	using System.Threading.Tasks;
	using Xamarin.Forms;

	/// <summary>
	/// View Model para la pantalla en la que se agrega la provincia si se regsitra con una red social.
	/// </summary>
	public class AddProvincePageViewModel : BaseViewModel
	{
		#region fields y proerties		

		/// <summary>
		/// Services built once in the constructor and shared by every method below.
		/// </summary>
		NavigationServices navigationService;
		MiratixApiClient miratixApiClient;
		DialogService dialogService;
		/// <summary>
		/// Backing field for SelectText, which holds the province name sent to GetProviceByName.
		/// </summary>
		string selectText;
		#endregion
		#region constructor
		/// <summary>
		/// The page goes to BaseViewModel. The title is set and the three services are created
		/// here, so the command can run as soon as the view model exists.
		/// </summary>
		public AddProvincePageViewModel(Page page) : base(page)
		{
			Title = "Seleciona tu provincia";
			this.miratixApiClient = new MiratixApiClient();
			this.navigationService = new NavigationServices();
			this.dialogService = new DialogService();
		}

		#endregion
		#region Proerties
		/// <summary>
		/// Plain auto-property: unlike SelectText, setting it raises no change notification.
		/// </summary>
		public string ProvinceName
		{
			get;
			set;
		}
		/// <summary>
		/// Raises a change notification on each set, so a bound view sees updates. The registration
		/// methods read its value at call time, not when it was set.
		/// </summary>
		public string SelectText
		{
			get { return this.selectText; }
			set
			{
				selectText = value;
				RaisePropertyChanged("SelectText");
			}
		}



		#endregion
		#region Commands

		/// <summary>
		/// Backing field for the lazily built command.
		/// </summary>
		Command goToHomePageCommad;
		public Command GoToHomePageCommad
		{
			get
			{
				// Built on first read and kept in goToHomePageCommad, so every read returns the
				// same instance.
				return goToHomePageCommad ?? (goToHomePageCommad = new Command(async () => await ExecuteGoToHomePageCommad()));
			}
		}

		/// <summary>
		/// Waits for the chosen registration method, so IsBusy and IsVisible are reset only when it
		/// has ended.
		/// </summary>
		async Task ExecuteGoToHomePageCommad()
		{
			// The flags stay in this state while the work runs. The finally block restores them,
			// including after the offline early return, since finally also runs on return.
			IsBusy = true;
			IsVisible = false;
			try
			{
				// Checked before any cache read, so an offline device gets a message and nothing
				// is read.
				if (!CrossConnectivity.Current.IsConnected)
				{
					await dialogService.ShowMessage("Mensaje", "No hay internet verifique su conenxion");
					return;
				}
				else
				{

					// typeAccount selects the provider: 0 is Facebook, 1 is Google and 2 is
					// Twitter. Any other value falls through the switch and nothing is
					// registered; a missing key ends in the catch, which tells the user.
					var type = await BlobCache.Secure.GetObject<int>("typeAccount");

					// Each case reads the profile saved under its own LocalMachine key and runs
					// the matching registration.
					switch (type)
					{
						case 0:
							// If FacebookProfilData was never stored, GetObject fails and the
							// outer catch shows its message; the same holds for the Google and
							// Twitter keys.
							var FacebookProfilData = await BlobCache.LocalMachine.GetObject<FacebookResponse>("FacebookProfilData");
							await RegisterUserWithDataFromFacebook(FacebookProfilData);
							break;

						case 1:
							var GoogleProfilData = await BlobCache.LocalMachine.GetObject<GoogleResponse>("GoogleProfilData");
							await RegisterUserWithDataFromGooglek(GoogleProfilData);
							break;

						case 2:
							var twiterProfilData = await BlobCache.LocalMachine.GetObject<TwiterResponse>("TwiterProfilData");
							await RegisterUserWithDataFromTwiter(twiterProfilData);
							break;

					}




				}
			}
			catch (Exception)
			{
				// Reached when a cache read above fails. Each registration method has its own
				// catch for failures inside it.
				await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
			}
			finally
			{
				IsBusy = false;
				IsVisible = true;

			}
		}
		
		/// <summary>
		/// Every failure ends in the catch below, which tells the user.
		/// </summary>
		async Task RegisterUserWithDataFromTwiter(TwiterResponse twiterProfilData)
		{
			try
			{

				// The check is repeated here because this method makes its own network calls.
				if (!CrossConnectivity.Current.IsConnected)
				{
					await dialogService.ShowMessage("Mensaje", "No hay internet verifique su conexion");
					return;
				}
				else
				{
					// The reply is used as a JSON array, and only its first element's "id" is
					// read.
					string oResult = await miratixApiClient.GetProviceByName(SelectText);

					// This cast succeeds only if the server returns a JSON array. An empty array
					// passes the null check, and then oResponseList[0] throws, so the catch ends
					// the method with its message.
					var oResponseList = (JArray)JsonConvert.DeserializeObject(oResult);

					// Taken when the reply deserializes to nothing, for example the JSON literal
					// null.
					if (oResponseList is null)
					{
						await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
						return;
					}

					// The shared TokenSocialRed serves as both password and confirmation, and the
					// device id is trimmed. For a lookup reply of [{"id":"7"}], province_id is
					// sent as "7".
					oResult = JsonConvert.SerializeObject(
										new { user = new { User = twiterProfilData.email, Password = AppCommonData.TokenSocialRed, name = twiterProfilData.name, passwordConfirmation = AppCommonData.TokenSocialRed, device = AppCommonData.device_id.Trim(), type = "user", avatar_url = twiterProfilData.profile_image_url, province_id = oResponseList[0].Value<string>("id") } }
									);

					// PostForm returns the reply body. The branch below is picked by
					// AppCommonData.response_code as it stands once PostForm has returned.
					oResult = await miratixApiClient.PostForm(oResult, "/signup");

					// Success is a code of "201" or any code containing "Creat", such as
					// "Created". The null test keeps Contains from throwing.
					if (AppCommonData.response_code == "201" || (AppCommonData.response_code != null && AppCommonData.response_code.Contains("Creat")))
					{

						// The signup reply supplies the server's user.id and auth_token for the
						// stored record.
						var us = JsonConvert.DeserializeObject<Anonimus>(oResult);
						
						var oUserTwiter = new Dictionary<string, string>();
						oUserTwiter.Add("User", twiterProfilData.email);
						oUserTwiter.Add("Password", AppCommonData.TokenSocialRed);
						// The credential pair goes to the secure cache under a Twitter-only key.
						// IsTwiterUser marks the account type in the local cache.
						await BlobCache.Secure.InsertObject("UserAuthCredentialTwiter", oUserTwiter);
						await BlobCache.LocalMachine.InsertObject("IsTwiterUser", true);

						// The stored record combines the server's id and token with the profile's
						// name, trimmed email and avatar, plus the chosen province id.
						var Anonimus = new Anonimus
						{

							user = new Anonimus.User
							{
								id = us.user.id,
								name = twiterProfilData.name,
								email = twiterProfilData.email.Trim(),
								province_id = oResponseList[0].Value<string>("id"),
								device = AppCommonData.device_id,
								token = us.auth_token,
								avatar_url = twiterProfilData.profile_image_url

							}

						};

						await BlobCache.Secure.InsertObject("UserAuthTwiter", Anonimus);
						AppCommonData.user_mame = twiterProfilData.name;
						AppCommonData.email_user = twiterProfilData.email;
						// Value<int> converts the "id" token. If that fails, the catch runs after
						// the caches are already written and before navigation.
						AppCommonData.id_province_user = oResponseList[0].Value<int>("id");
						// Navigation comes last, after the caches and AppCommonData have been set.
						navigationService.SetHomePage();
						us = null;

					}
					else
					{
						// An empty reply means the request failed; a refused signup of an email
						// already registered comes with the server's reply and signs the user in.
						if (string.IsNullOrEmpty(oResult))
						{
							await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
							return;
						}
						var oUserTwiter = new Dictionary<string, string>();
						oUserTwiter.Add("User", twiterProfilData.email);
						oUserTwiter.Add("Password", AppCommonData.TokenSocialRed);
						await BlobCache.Secure.InsertObject("UserAuthCredentialTwiter", oUserTwiter);

						await BlobCache.LocalMachine.InsertObject("IsTwiterUser", true);
						// This branch has no server reply to read, so the record takes the Twitter
						// profile id, has no token, and stores the email lowercased.
						var Anonimus = new Anonimus
						{

							user = new Anonimus.User
							{
								id = twiterProfilData.id,
								name = twiterProfilData.name,
								email = twiterProfilData.email.ToLower().Trim(),
								province_id = oResponseList[0].Value<string>("id"),
								device = AppCommonData.device_id,
								avatar_url = twiterProfilData.profile_image_url

							}

						};

						await BlobCache.Secure.InsertObject("UserAuthTwiter", Anonimus);
						AppCommonData.user_mame = twiterProfilData.name;
						AppCommonData.email_user = twiterProfilData.email;
						// Convert.ToInt32 parses the string form, so "7" gives 7, the same result
						// Value<int> gives in the success branch.
						AppCommonData.id_province_user = Convert.ToInt32(oResponseList[0].Value<string>("id"));
						navigationService.SetHomePage();
					}
					oResponseList = null;


				}
			}
			catch (Exception)
			{
				await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
			}

		}

		/// <summary>
		/// Same flow as the Twitter method, using Google fields: picture as the avatar and the
		/// Google-specific cache keys.
		/// </summary>
		async Task RegisterUserWithDataFromGooglek(GoogleResponse googleProfilData)
		{
			try
			{

				if (!CrossConnectivity.Current.IsConnected)
				{
					await dialogService.ShowMessage("Mensaje", "No hay internet verifique su conexion");
					return;
				}
				else
				{
					string oResult = await miratixApiClient.GetProviceByName(SelectText);

					// A reply that is not an array fails this cast, and an empty array fails at
					// index 0. Both end in the catch below.
					var oResponseList = (JArray)JsonConvert.DeserializeObject(oResult);

					if (oResponseList is null)
					{
						await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
						return;
					}

					// The body is the same as in the Twitter method, with the profile's picture as
					// avatar_url.
					oResult = JsonConvert.SerializeObject(
											new { user = new { User = googleProfilData.email, Password = AppCommonData.TokenSocialRed, name = googleProfilData.name, passwordConfirmation = AppCommonData.TokenSocialRed, device = AppCommonData.device_id.Trim(), type = "user", avatar_url = googleProfilData.picture, province_id = oResponseList[0].Value<string>("id") } }
										);

					oResult = await miratixApiClient.PostForm(oResult, "/signup");

					// Same success test as in the other methods.
					if (AppCommonData.response_code == "201" || (AppCommonData.response_code != null && AppCommonData.response_code.Contains("Creat")))
					{

						// Provides the server id and auth_token kept in the record below.
						var us = JsonConvert.DeserializeObject<Anonimus>(oResult);

						
						var oUserGoogle = new Dictionary<string, string>();
						oUserGoogle.Add("User", googleProfilData.email);
						oUserGoogle.Add("Password", AppCommonData.TokenSocialRed);
						// Credentials are saved under the Google key, and IsGoogleUser marks the
						// account type.
						await BlobCache.Secure.InsertObject("UserAuthCredentialGoogle", oUserGoogle);

						await BlobCache.LocalMachine.InsertObject("IsGoogleUser", true);
						var Anonimus = new Anonimus
						{

							user = new Anonimus.User
							{
								id = us.user.id,
								name = googleProfilData.name,
								email = googleProfilData.email.Trim(),
								province_id = oResponseList[0].Value<string>("id"),
								device = AppCommonData.device_id,
								token = us.auth_token,
								avatar_url = googleProfilData.picture

							}

						};

						await BlobCache.Secure.InsertObject("UserAuthGoogle", Anonimus);
						AppCommonData.user_mame = googleProfilData.name;
						AppCommonData.email_user = googleProfilData.email;
						// A non-numeric "id" fails here, after the caches have been written, and
						// the catch shows its message.
						AppCommonData.id_province_user = oResponseList[0].Value<int>("id");
						navigationService.SetHomePage();
						us = null;

					}
					else
					{
						// An empty reply is treated as a failed request, so nothing is stored.
						if (string.IsNullOrEmpty(oResult))
						{
							await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
							return;
						}

						var oUserGoogle = new Dictionary<string, string>();
						oUserGoogle.Add("User", googleProfilData.email);
						oUserGoogle.Add("Password", AppCommonData.TokenSocialRed);
						await BlobCache.Secure.InsertObject("UserAuthCredentialGoogle", oUserGoogle);

						await BlobCache.LocalMachine.InsertObject("IsGoogleUser", true);

						// This record uses the Google profile id and has no token. Its email is
						// trimmed but not lowercased, unlike the Twitter and Facebook fallbacks.
						var Anonimus = new Anonimus
						{

							user = new Anonimus.User
							{
								id = googleProfilData.id,
								name = googleProfilData.name,
								email = googleProfilData.email.Trim(),
								province_id = oResponseList[0].Value<string>("id"),
								device = AppCommonData.device_id,								
								avatar_url = googleProfilData.picture

							}

						};

						await BlobCache.Secure.InsertObject("UserAuthGoogle", Anonimus);
						AppCommonData.user_mame = googleProfilData.name;
						AppCommonData.email_user = googleProfilData.email;
						// Parses the string id, so "7" gives 7.
						AppCommonData.id_province_user = Convert.ToInt32(oResponseList[0].Value<string>("id"));
						navigationService.SetHomePage();
					}
					oResponseList = null;


				}
			}
			catch (Exception)
			{
				await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
			}

		}



		/// <summary>
		/// Same flow as the Twitter method, using the Facebook fields. A profile without a picture
		/// is sent with no avatar_url.
		/// </summary>
		async Task RegisterUserWithDataFromFacebook(FacebookResponse profileFacebookData)
		{
			try
			{

				// Checked again before this method's own lookup and signup calls.
				if (!CrossConnectivity.Current.IsConnected)
				{
					await dialogService.ShowMessage("Mensaje", "No hay internet verifique su conexion");
					return;
				}
				else
				{
					string oResult = await miratixApiClient.GetProviceByName(SelectText);

					// A reply that is not an array, or an empty array, ends in the catch below.
					var oResponseList = (JArray)JsonConvert.DeserializeObject(oResult);

					if (oResponseList is null)
					{
						await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
						return;
					}

					// Picture?.Data?.Url yields null when either Picture or Data is missing, so no
					// exception is thrown there.
					oResult = JsonConvert.SerializeObject(
											new { user = new { User = profileFacebookData.Email, Password = AppCommonData.TokenSocialRed, name = profileFacebookData.Name, passwordConfirmation = AppCommonData.TokenSocialRed, device = AppCommonData.device_id.Trim(), type = "user", avatar_url = profileFacebookData.Picture?.Data?.Url, province_id = oResponseList[0].Value<string>("id") } }
										);

					oResult = await miratixApiClient.PostForm(oResult, "/signup");

					// Same success test as in the Twitter and Google methods.
					if (AppCommonData.response_code == "201" || (AppCommonData.response_code != null && AppCommonData.response_code.Contains("Creat")))
					{

						// Provides the server's user.id and auth_token.
						var us = JsonConvert.DeserializeObject<Anonimus>(oResult);

						
						var oUserFb = new Dictionary<string, string>();
						oUserFb.Add("User", profileFacebookData.Email);
						oUserFb.Add("Password", AppCommonData.TokenSocialRed);
						// Credentials are saved under the Facebook key, and IsFacebookUser marks
						// the account type.
						await BlobCache.Secure.InsertObject("UserAuthCredentialFacebook", oUserFb);

						await BlobCache.LocalMachine.InsertObject("IsFacebookUser", true);
						var Anonimus = new Anonimus
						{

							user = new Anonimus.User
							{
								id = us.user.id,
								name = profileFacebookData.Name,
								email = profileFacebookData.Email.Trim(),
								province_id = oResponseList[0].Value<string>("id"),
								device = AppCommonData.device_id,
								token = us.auth_token,
								avatar_url = profileFacebookData.Picture?.Data?.Url

							}

						};

						await BlobCache.Secure.InsertObject("UserAuthFacebook", Anonimus);
						AppCommonData.user_mame = profileFacebookData.Name;
						AppCommonData.email_user = profileFacebookData.Email;
						// A non-numeric "id" fails here, after the cache writes, and the catch
						// shows its message.
						AppCommonData.id_province_user = oResponseList[0].Value<int>("id");
						navigationService.SetHomePage();
						us = null;

					}
					else
					{
						// An empty reply means the request failed, so nothing is stored.
						if (string.IsNullOrEmpty(oResult))
						{
							await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
							return;
						}
						var oUserFb = new Dictionary<string, string>();
						oUserFb.Add("User", profileFacebookData.Email);
						oUserFb.Add("Password", AppCommonData.TokenSocialRed);
						await BlobCache.Secure.InsertObject("UserAuthCredentialFacebook", oUserFb);

						await BlobCache.LocalMachine.InsertObject("IsFacebookUser", true);
						// With no server reply, the record uses the Facebook profile Id and has no
						// token. Its email is lowercased and trimmed.
						var Anonimus = new Anonimus
						{

							user = new Anonimus.User
							{
								id = profileFacebookData.Id,
								name = profileFacebookData.Name,
								email = profileFacebookData.Email.ToLower().Trim(),
								province_id = oResponseList[0].Value<string>("id"),
								device = AppCommonData.device_id,								
								avatar_url = profileFacebookData.Picture?.Data?.Url

							}

						};

						await BlobCache.Secure.InsertObject("UserAuthFacebook", Anonimus);
						// Repeats the IsFacebookUser write above. The stored value stays
						// true either way.
						await BlobCache.LocalMachine.InsertObject("IsFacebookUser", true);
						AppCommonData.user_mame = profileFacebookData.Name;
						AppCommonData.email_user = profileFacebookData.Email;
						// Parses the string id, so "7" gives 7.
						AppCommonData.id_province_user = Convert.ToInt32(oResponseList[0].Value<string>("id"));
						// Navigation follows the cache writes and AppCommonData updates, as in the
						// other branches.
						navigationService.SetHomePage();
					}
					oResponseList = null;


				}
			}
			catch (Exception)
			{
				await dialogService.ShowMessage("Mensaje", "Verifique su conexion los datos introducidos y intentelo denuevo.");
			}

		}

		#endregion

	}
}
