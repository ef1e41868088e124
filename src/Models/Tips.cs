namespace ZenlaDor.Models
{
	/// <summary>
	/// Un tip informativo.
	/// </summary>
	public class Tips
	{
		public int id { get; set; }

		public string name { get; set; }

		public string description { get; set; }

		public string image { get; set; }
	}
}
