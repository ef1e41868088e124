namespace ZenlaDor.Models
{
	/// <summary>
	/// El perfil que devuelve Twitter.
	/// </summary>
	public class TwiterResponse
	{
		public string id { get; set; }

		public string name { get; set; }

		public string email { get; set; }

		public string profile_image_url { get; set; }
	}
}
