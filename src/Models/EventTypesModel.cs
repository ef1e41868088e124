using Newtonsoft.Json;

namespace ZenlaDor.Models
{
	/// <summary>
	/// Un tipo de evento (Huracán, Tornado, ...).
	/// </summary>
	public class EventTypesModel
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }
	}
}
