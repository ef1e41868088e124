/*
 * Declares the backend's REST endpoints as a Refit interface, and a generated client builds each
 * HTTP request from the attributes: the route, the id bound through AliasAs, and an Authorization
 * header on methods that take one. Most reads return models parsed from JSON. Login and the
 * generic form post return the raw response body as a string. Only some routes take the
 * Authorization value, so callers pass a token to those and nothing to the rest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using ZenlaDor.Models;

namespace ZenlaDor.Interfaces
{
	/// <summary>
	/// Applies to every method, so each request asks for JSON; PostForm also sets its own
	/// Content-Type.
	/// </summary>
	[Headers("Accept: application/json")]
	public interface IMiratixApiClient
	{
		/// <summary>
		/// The authorization string is sent unchanged as the header value, so callers supply the
		/// full value, including any scheme prefix.
		/// </summary>
		[Get("/alerts")]
		Task<ObservableCollection<AlertModel>> GetAlerts([Header("Authorization")]string authorization);

		[Get("/weathers")]
		Task<ObservableCollection<WeatherModel>> GetWeathers();

		/// <summary>
		/// AliasAs binds the int to the {id} segment, so idWeather 7 requests /weathers/7.
		/// </summary>
		[Get("/weathers/{id}")]
		Task<WeatherModel> GetWeather([Header("Authorization")]string authorization, [AliasAs("id")]int idWeather);

		[Get("/recommendations/{id}")]
		Task<Recommendations> GetRecommendation([Header("Authorization")]string authorization, [AliasAs("id")]int idRecom);

		[Get("/recommendations")]
		Task<ObservableCollection<Recommendations>> GetRecommendations();

		[Get("/tips")]
		Task<ObservableCollection<Tips>> GetTips();

		[Get("/tips/{id}")]
		Task<Tips> GetTip([Header("Authorization")]string authorization, [AliasAs("id")]int idTip);

		[Get("/alerts/last_five")]
		Task<List<AlertModel>> GetLastFiveAlerts();

		[Get("/latest_alert")]
		Task<Rootobject> GetLastAlert();

		/// <summary>
		/// The caller receives the body as text and must parse any token from it.
		/// </summary>
		[Post("/Auth/login")]
		Task<string> LoginUser([Body] UserModel user);

		/// <summary>
		/// The JSON in data is sent as the body, as it is, to the path in end_point.
		/// </summary>
		[Post("{**end_point}")]
		[Headers("Content-Type: application/json")]
		Task<string> PostForm([Body] string data, string end_point);

		/// <summary>
		/// The route has no {id} placeholder, so Refit sends id as a query parameter, e.g.
		/// /safe_locations?id=3.
		/// </summary>
		[Get("/safe_locations")]
		Task<AlberguesModel> GetSafeLocation([AliasAs("id")]int id);

		/// <summary>
		/// Same route as GetSafeLocation, but the first page of the list, returned as an observable.
		/// </summary>
		[Get("/safe_locations")]
		IObservable<List<AlberguesModel>> GetSafeLocations([Header("Authorization")]string authorization);

		[Get("/provinces")]
		Task<List<ProvinceModel>> GetProvinces();

		[Get("/provinces/{id}")]
		Task<ProvinceModel> GetProvince([AliasAs("id")]int idpro);

		[Get("/weather_by_province/{id}")]
		Task<WeatherModel> GetWeatherByProvince([AliasAs("id")]int idProvince);

		[Get("/alerts/{id}")]
		Task<AlertModel> GetAlert([AliasAs("id")]int alertId);

		[Get("/event_types")]
		Task<List<EventTypesModel>> GetEventtypes([Header("Authorization")]string authorization);

		[Get("/event_types/{id}")]
		Task<EventTypesModel> GetEventType([Header("Authorization")]string authorization, [AliasAs("id")]int eventTypeId);

		[Get("/events")]
		Task<List<EventModel>> GetEvents([Header("Authorization")]string authorization);

		[Get("/events/{id}")]
		Task<EventModel> GetEvent([AliasAs("id")]int idEvent);

		[Get("/events/last_five")]
		Task<List<EventModel>> GetLastFiveEvents();

		[Get("/latest_events")]
		Task<EventModel> GetLastEvents();

		[Get("/users/{id}")]
		Task<UserModel> GetUser([Header("Authorization")]string authorization, [AliasAs("id")]int idUser);
	}
}
