namespace ZenlaDor.Models
{
	/// <summary>
	/// Una provincia afectada por una alerta, con su nivel (rojo, amarillo o verde).
	/// </summary>
	public class alert_provinces
	{
		public string province_id { get; set; }

		public string alert_level { get; set; }

		/// <summary>
		/// Nombre de la provincia; lo pone la app.
		/// </summary>
		public string NameProvice { get; set; }

		/// <summary>
		/// Imagen del nivel de alerta; la pone la app.
		/// </summary>
		public string ImageAlert { get; set; }
	}
}
