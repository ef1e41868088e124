/*
 * Implements the app's API client interface by delegating most calls to a Refit proxy of that same
 * interface, built per call against the base address in AppCommonData with a shared Newtonsoft
 * serializer. Province data is cached in Akavache's LocalMachine store under the key
 * "ProvinceList": GetProvinces fills it and GetProvince only reads it, so GetProvince finds
 * nothing until GetProvinces has run once. The hand-written HttpClient methods return raw strings,
 * bytes or the response message. The POST and PUT helpers also report their outcome through the
 * shared AppCommonData.response_code, which callers read after awaiting them. Most methods turn
 * any exception into null, an empty value or a default model, while several let exceptions reach
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Plugin.Connectivity;
using ZenlaDor.Interfaces;
using ZenlaDor.Models;
using Akavache;
using Refit;

namespace ZenlaDor.Services
{
	public class MiratixApiClient : IMiratixApiClient
	{
		#region Constants
		/// <summary>
		/// Expression-bodied, so the base address is read from AppCommonData on every access rather
		/// than captured once.
		/// </summary>
		private static string URL_MIRATIX_API => AppCommonData.UrlMiratixApi;
		/// <summary>
		/// One serializer configuration shared by every Refit proxy the methods below create.
		/// </summary>
		private static readonly RefitSettings refitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());
		#endregion

		#region Instances
		private DialogService dialogService;
		#endregion

		#region Methods

		public async Task<List<ProvinceModel>> GetProvinces()
		{
			// Read before the try block, so a failure listing cache keys reaches the caller
			// instead of producing null.
			var keys = await BlobCache.LocalMachine.GetAllKeys();
			List<ProvinceModel> listFinal = new List<ProvinceModel>();
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
				// First call finds no key and hits the API; later calls within the one-year expiry
				// are served from the cache without a network request.
				if (keys.Contains("ProvinceList"))
				{
					listFinal = await BlobCache.LocalMachine.GetObject<List<ProvinceModel>>("ProvinceList");
				}
				else
				{
					var req = await apiInterface.GetProvinces();
					// The list is stored and then read back, so both branches return the cached
					// copy.
					await BlobCache.LocalMachine.InsertObject("ProvinceList", req, DateTimeOffset.Now.AddYears(1));
					listFinal = await BlobCache.LocalMachine.GetObject<List<ProvinceModel>>("ProvinceList");
				}
				// Removes expired entries from the store before returning.
				await BlobCache.LocalMachine.Vacuum();
				return listFinal;
			}
			catch (Exception ex)
			{
				return null;

			}
		}

		/// <summary>
		/// Returns the proxy's observable directly; the try only covers building the proxy and the
		/// call itself, since Rx delivers request errors through OnError to subscribers.
		/// </summary>
		public IObservable<List<AlberguesModel>> GetSafeLocations(string authorization)
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
				return apiInterface.GetSafeLocations(authorization);
				
			}
			catch (Exception ex)
			{
				return null;
				
			}
		}

		public async Task<List<AlertModel>> GetLastFiveAlerts()
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

				return await apiInterface.GetLastFiveAlerts();


			}
			catch (Exception ex)
			{
				return null;
				
			}
		}
		//ultimos eventos
		public async Task<List<EventModel>> GetLastFiveEvents()
		{
			
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
				return await apiInterface.GetLastFiveEvents();
			}
			catch (Exception ex)
			{
				return null;
				
			}
		}

		/// <summary>
		/// Unlike most methods here, a failure yields an empty AlberguesModel rather than null.
		/// </summary>
		public async Task<AlberguesModel> GetSafeLocation(int id)
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

                return await apiInterface.GetSafeLocation( id);

            }
			catch (Exception ex)
			{
				return new AlberguesModel();
				

			}
		}

		public async Task<ProvinceModel> GetProvince(int idpro)
		{
			// Like GetProvinces, the key lookup sits outside the try, so its exceptions propagate.
			var keys = await BlobCache.LocalMachine.GetAllKeys();
			// Returned unchanged when the cache is missing or holds no matching id, so callers get
			// a blank model rather than null in those cases.
			ProvinceModel prov = new ProvinceModel();

			try
			{
				if (keys.Contains("ProvinceList"))
				{
					List<ProvinceModel> list = await BlobCache.LocalMachine.GetObject<List<ProvinceModel>>("ProvinceList");
					// The loop does not stop at the first match; with duplicate ids the last
					// matching item wins.
					foreach(var item in list )
					{
						if(item.Id == idpro)
						{
							prov = item;
						}
							
					}
				}
				return prov;

			}
			catch (Exception ex)
			{
                return null;

            }
			finally
			{
				// Runs after either return, including the null return on failure.
				await BlobCache.LocalMachine.Vacuum();
			}
		}

		// Obtiene Alertas
		public async Task<ObservableCollection<AlertModel>> GetAlerts (string authorization_Token)
		{
			var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
			return await apiInterface.GetAlerts(authorization_Token);

		}
		// Obtiene Weather
		public async Task<WeatherModel> GetWeatherByProvince(int idProvince)
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
				return await apiInterface.GetWeatherByProvince(idProvince);
			}
			catch (Exception ex)
			{
				return null;

			}

            

		}

        public async Task<UserModel> GetUser(string auto_token, int idUser)
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
			return await apiInterface.GetUser(auto_token, idUser);
			}
			catch(Exception ex)
			{
				return null;
			}

		}

		public async Task<Rootobject> GetLastAlert()
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
				return await apiInterface.GetLastAlert();
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		public async Task<EventModel> GetLastEvents()
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
				return await apiInterface.GetLastEvents();
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		public async Task<ObservableCollection<Recommendations>> GetRecommendations()
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
				
				return await apiInterface.GetRecommendations();
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		public async Task<ObservableCollection<Tips>> GetTips()
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
				return await apiInterface.GetTips();
			}
			catch (Exception ex)
			{
				return null;
			}
			
		}

		/// <summary>
		/// Returns an empty Tips instance on failure instead of null.
		/// </summary>
		public async Task<Tips> GetTip(string authorization, int idTip)
		{ 
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

                return await apiInterface.GetTip(authorization,idTip);
            }
			catch (Exception ex)
			{
				return new Tips();

			}
		}
		public async Task<AlertModel> GetAlert(int alertId)
		{
			try
			{
				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

                return await apiInterface.GetAlert(alertId);
            }
			catch (Exception ex)
			{
				return null;

			}

        }

        /// <summary>
        /// These methods have no try block, so failures propagate to the caller.
        /// </summary>
        public async Task<List<EventTypesModel>> GetEventtypes(string authorization_Token)
		{
			var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

			return await apiInterface.GetEventtypes(authorization_Token);

		}

		public async Task<EventTypesModel> GetEventType(string authorization_Token, int eventTypeId)
		{
			

			var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

			return await apiInterface.GetEventType(authorization_Token, eventTypeId);

		}

		public async Task<List<EventModel>> GetEvents(string authorization_Token)
		{
			var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

			return await apiInterface.GetEvents(authorization_Token);

		}

		public async Task<EventModel> GetEvent(int idEvent)
		{
			

			try
			{

				var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
			return await apiInterface.GetEvent(idEvent);
			}
			catch(Exception ex)
			{
                return null;
            }
			
		}

		public async Task<ObservableCollection<WeatherModel>> GetWeathers()
		{
			var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);
			return await apiInterface.GetWeathers();
		}

		public async Task<WeatherModel> GetWeather(string authorization_Token, int idWeather)
		{
			var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

			return await apiInterface.GetWeather(authorization_Token, idWeather);
		}
		#endregion

		#region URI
		/// <summary>
		/// Posts a JSON body to the base address plus end_point. The result is the response body,
		/// or an empty string if the request threw. Status is signalled separately through
		/// AppCommonData.response_code.
		/// </summary>
		public async Task<string> PostForm(string data, string end_point)
		{
			string response = string.Empty;
			
				using (var client = new HttpClient())
				{
				client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				string uri = URL_MIRATIX_API + end_point;
                // Cleared before the request so a thrown request leaves "" rather than a previous
                // call's code.
                AppCommonData.response_code = "";
                try
				{

					var response_message = await client.PostAsync(uri,
							new StringContent(data, Encoding.UTF8, "application/json"));

					if (response_message.IsSuccessStatusCode)
					{
						// Any 2xx status is recorded as "201", so a 200 response also reads as
						// "201".
						AppCommonData.response_code = "201";
					}

					if (response_message != null)
					{ 
						// The body is read even for error statuses, so callers get the server's
						// error text in that case.
						response = await response_message.Content.ReadAsStringAsync();
					}
				}
				catch (Exception ex)
				{
				}


			}

			return response;
		}


        /// <summary>
        /// Same behaviour as PostForm, but the endpoint comes first and the body second.
        /// </summary>
        public async Task<string> PostFormEspecial(string end_point,string data)
        {
            string response = string.Empty;

            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                string uri = URL_MIRATIX_API + end_point;
                AppCommonData.response_code = "";
                try
                {

                    var response_message = await client.PostAsync(uri,
                            new StringContent(data, Encoding.UTF8, "application/json"));

                    if (response_message.IsSuccessStatusCode)
                    {
                        AppCommonData.response_code = "201";
                    }

                    if (response_message != null)
                    {
                        response = await response_message.Content.ReadAsStringAsync();
                    }
                }
                catch (Exception ex)
                {
                }


            }

            return response;
        }

        /// <summary>
        /// Unlike PostForm, this records the actual status as the enum name, e.g. "Created" for 201
        /// or "BadRequest" for 400. On an exception it returns null and leaves response_code null.
        /// </summary>
        public async Task<string> PostReport(string data, string end_point)
		{
			string response = string.Empty;
			System.Net.Http.HttpResponseMessage response_message;
			using (var client = new HttpClient())
			{
				client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				string uri = URL_MIRATIX_API + end_point;
				AppCommonData.response_code = null;
				try
				{

					response_message = await client.PostAsync(uri,
							new StringContent(data, Encoding.UTF8, "application/json"));
                    // Set before the body is read, so the code is already recorded if reading the
                    // body throws and null is returned.
                    AppCommonData.response_code = response_message.StatusCode.ToString();

                    if (response_message != null)
					{ 
						response = await response_message.Content.ReadAsStringAsync();
					}

				}
				catch(Exception ex)
				{
					return null;
                }


			}
            
			return response;
		
	}

		/// <summary>
		/// The Refit task is returned without awaiting, so any failure surfaces when the caller
		/// awaits it.
		/// </summary>
		public Task<string> LoginUser(UserModel user)
		{
			var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

			return apiInterface.LoginUser(user);
         }

        public Task<Recommendations> GetRecommendation(string authorization, int idRecom)
        {
            var apiInterface = RestService.For<IMiratixApiClient>(URL_MIRATIX_API, refitSettings);

			return apiInterface.GetRecommendation(authorization, idRecom);
        }

        /// <summary>
        /// PUT counterpart of PostForm: returns the body, or "" on an exception, and sets
        /// response_code to "201" only for a 2xx status.
        /// </summary>
        public async Task<string> Put(string data, string end_point)
		{
			string response = string.Empty;
			HttpResponseMessage  response_message = null;
			using (var client = new HttpClient())
			{
				string uri = URL_MIRATIX_API + end_point;
				// Reset to null here, whereas PostForm resets to "", so callers must handle both
				// markers depending on which helper they used.
				AppCommonData.response_code = null;
				try
				{

					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

					response_message = await client.PutAsync(uri,
						new StringContent(data, Encoding.UTF8, "application/json"));

					if (response_message.Content != null)
					{
						 response = await response_message.Content.ReadAsStringAsync();
					}


					if (response_message.IsSuccessStatusCode)
					{
						AppCommonData.response_code = "201";
					}
				}
				catch(Exception ex)
				{ }


			}

			return response;

		}

		/// <summary>
		/// Builds the address by plain concatenation of the base address, end_point and finduri
		/// with no encoding, so finduri must already be a valid query fragment. Returns null on any
		/// exception.
		/// </summary>
		public async Task<string> GetFilterManual(string end_point, string finduri)
		{
			string response = string.Empty;

			using (var client = new HttpClient())
			{

				string uri = URL_MIRATIX_API + end_point+  finduri ;
				try
				{
					HttpResponseMessage response_message = null;
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					response_message = await client.GetAsync(uri);


					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					if (response_message.Content != null)
						response = response_message.Content.ReadAsStringAsync().Result;

				}
				catch (Exception ex)
				{
					return null;
				}
			}

			return response;
		}

        public async Task<string> GetProviceByName(string nameProvice)
        {
			string response = string.Empty;

			using (var client = new HttpClient())
			{

				// Trim is evaluated outside the try, so a null name throws to the caller. The name
				// is appended unencoded, so spaces or '&' in it change the query.
				string uri = URL_MIRATIX_API +"/provinces?q[name_eq]="+nameProvice.Trim();
				try
				{
					HttpResponseMessage response_message = null;
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					response_message = await client.GetAsync(uri);

					if (response_message.Content != null)
						response = response_message.Content.ReadAsStringAsync().Result;

				}
				catch (Exception ex)
				{
					return null;
				}
			}

			return response;
		}

        /// <summary>
        /// Swallows exceptions and returns "", so an empty result cannot be told apart from a
        /// failed request.
        /// </summary>
        public async Task<string> Get(string end_point)
		{
			string response = string.Empty;

			using (var client = new HttpClient())
			{
				string uri = URL_MIRATIX_API + end_point;
				try
				{ 
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

 					HttpResponseMessage response_message =await client.GetAsync(uri);
 
					if (response_message.Content != null)
						response = response_message.Content.ReadAsStringAsync().Result;

				}
				catch(Exception ex)
				{ }


			}

			return response;
		}

        /// <summary>
        /// end_point is used as the full address, not appended to the API base. The result is an
        /// empty array if the request throws.
        /// </summary>
        public async Task<byte[]> GetWeatherLayer(string end_point)
        {
            byte[] response = new byte[0];

            using (var client = new HttpClient())
            {
                string uri = end_point;
                try
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("image/gif"));

                    HttpResponseMessage response_message = await client.GetAsync(uri);

                    if (response_message.Content != null)
                        response = await response_message.Content.ReadAsByteArrayAsync();

                }
                catch (Exception ex)
                { }


            }

            return response;
        }

        /// <summary>
        /// Also takes a full address. It returns the whole response message, or null if the request
        /// throws; the default GetAsync buffers the content, so the body stays readable after the
        /// client is disposed.
        /// </summary>
        public async Task<HttpResponseMessage> GetSafe_locations(string end_point)
		{
			HttpResponseMessage response_message = null;

			using (var client = new HttpClient())
			{
				string uri = end_point;

				try
				{
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					response_message = await client.GetAsync(uri);
					
					
				}
				catch (Exception ex)
				{ }
			}

			return response_message;
		}

		/// <summary>
		/// Reverse-geocodes a coordinate pair through the public geocoding endpoint and returns the
		/// raw JSON, or "" on failure.
		/// </summary>
		public async Task<string> GetLocationByGoogle(double lati, double longi)
		{
			string response = string.Empty;

			using (var client = new HttpClient()) 
			{
				// InvariantCulture keeps a '.' decimal separator. For example, 18.47 and -69.9
				// become "18.47,-69.9" instead of "18,47,-69,9" under a comma-decimal culture,
				// which would break the comma-separated latlng pair.
				string uri = "http://maps.googleapis.com/maps/api/geocode/json?" +
                         "latlng=" + lati.ToString(CultureInfo.InvariantCulture) + "," + longi.ToString(CultureInfo.InvariantCulture) + "&"
						 + "sensor=true";
				try
				{
					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

					HttpResponseMessage response_message = await client.GetAsync(uri);

					client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
					if (response_message.Content != null)
						response = response_message.Content.ReadAsStringAsync().Result;

				}
				catch (Exception ex)
				{ }


			}

			return response;
		}
		#endregion

	}
}
