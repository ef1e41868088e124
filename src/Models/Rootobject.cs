using Newtonsoft.Json;

namespace ZenlaDor.Models
{
	/// <summary>
	/// La ultima alerta (/latest_alert) con su evento.
	/// </summary>
	public class Rootobject
	{
		public int id { get; set; }

		public string message { get; set; }

		[JsonProperty("event")]
		public Event _event { get; set; }

		public class Event
		{
			public int id { get; set; }

			public string name { get; set; }
		}
	}
}
