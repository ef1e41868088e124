namespace ZenlaDor.Models
{
	/// <summary>
	/// Un usuario del API.
	/// </summary>
	public class UserModel
	{
		public int id { get; set; }

		public string name { get; set; }

		public string email { get; set; }

		public string avatar_url { get; set; }
	}
}
