using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenlaDor.Models
{
	/// <summary>
	/// Una alerta del API, con su evento y las provincias afectadas.
	/// </summary>
	public class AlertModel
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		public string message { get; set; }

		[JsonProperty("alert_date")]
		public DateTime AlertDate { get; set; }

		[JsonProperty("image")]
		public string Image { get; set; }

		[JsonProperty("event")]
		public EventModel Event { get; set; }

		public List<alert_provinces> alert_provinces { get; set; }

		/// <summary>
		/// Icono del tipo de evento; lo pone la app, no viene del API.
		/// </summary>
		public string ImageEvent { get; set; }
	}
}
