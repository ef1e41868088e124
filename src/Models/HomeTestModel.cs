namespace ZenlaDor.Models
{
	/// <summary>
	/// Una fila de la lista de inicio.
	/// </summary>
	public class HomeTestModel
	{
		public int id { get; set; }

		public string Titleimage { get; set; }

		public string Description { get; set; }

		public string Imagep { get; set; }

		public string OriginPage { get; set; }
	}
}
