using Newtonsoft.Json;

namespace ZenlaDor.Models
{
	/// <summary>
	/// Una provincia de la Republica Dominicana.
	/// </summary>
	public class ProvinceModel
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }
	}
}
