namespace ZenlaDor.Models
{
	/// <summary>
	/// La sesion guardada y la respuesta de /signup y /auth/login: el token y el usuario.
	/// </summary>
	public class Anonimus
	{
		public string auth_token { get; set; }

		public User user { get; set; }

		public class User
		{
			public string id { get; set; }

			public string name { get; set; }

			public string email { get; set; }

			public string password { get; set; }

			public string province_id { get; set; }

			public string device { get; set; }

			public string token { get; set; }

			public string avatar_url { get; set; }
		}
	}
}
