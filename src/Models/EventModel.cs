using System;
using Newtonsoft.Json;

namespace ZenlaDor.Models
{
	/// <summary>
	/// Un evento del API, con su tipo y su nivel de alerta.
	/// </summary>
	public class EventModel
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("date_ocurrence")]
		public DateTime DateOcurrence { get; set; }

		public int event_type_id { get; set; }

		[JsonProperty("event_type")]
		public EventTypesModel EventTypes { get; set; }

		[JsonProperty("alert_level")]
		public AlertLevel AlertLevel { get; set; }

		/// <summary>
		/// Icono del tipo de evento; lo pone la app, no viene del API.
		/// </summary>
		public string ImageEvent { get; set; }
	}
}
