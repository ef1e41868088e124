namespace ZenlaDor.Models
{
	/// <summary>
	/// El perfil que devuelve Google.
	/// </summary>
	public class GoogleResponse
	{
		public string id { get; set; }

		public string name { get; set; }

		public string email { get; set; }

		public string picture { get; set; }
	}
}
