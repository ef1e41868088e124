namespace ZenlaDor.Models
{
	/// <summary>
	/// Un albergue (safe_location) con su ubicacion.
	/// </summary>
	public class AlberguesModel
	{
		public string name { get; set; }

		public string address { get; set; }

		public string address1 { get; set; }

		public string lat { get; set; }

		public string lng { get; set; }

		public ProvinceModel province { get; set; }
	}
}
