using Newtonsoft.Json;

namespace ZenlaDor.Models
{
	/// <summary>
	/// El nivel de alerta que lleva un evento.
	/// </summary>
	public class AlertLevel
	{
		[JsonProperty("name")]
		public string LevelName { get; set; }
	}
}
