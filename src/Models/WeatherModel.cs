using System;

namespace ZenlaDor.Models
{
	/// <summary>
	/// El estado del tiempo de una provincia.
	/// </summary>
	public class WeatherModel
	{
		public string description { get; set; }

		public string tempi { get; set; }

		public string humi { get; set; }

		public DateTime weather_date { get; set; }

		public ProvinceModel province { get; set; }
	}
}
