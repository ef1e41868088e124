namespace ZenlaDor.Models
{
	/// <summary>
	/// Una entrada del menu lateral.
	/// </summary>
	public class MenuTestModel
	{
		public string Titleimage { get; set; }

		public string Description { get; set; }

		public string Imagep { get; set; }
	}
}
