using System;

namespace ZenlaDor.Models
{
	/// <summary>
	/// Una recomendacion para antes, durante o despues de un tipo de evento.
	/// </summary>
	public class Recommendations
	{
		public int id { get; set; }

		public string title { get; set; }

		public string description { get; set; }

		public string event_relation { get; set; }

		public string image { get; set; }

		public DateTime recommendation_date { get; set; }

		public EventTypesModel event_type { get; set; }
	}
}
