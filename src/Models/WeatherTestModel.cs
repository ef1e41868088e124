namespace ZenlaDor.Models
{
	/// <summary>
	/// Un dia de la semana con su imagen del tiempo.
	/// </summary>
	public class WeatherTestModel
	{
		public string DayText { get; set; }

		public string ImageWeather { get; set; }
	}
}
