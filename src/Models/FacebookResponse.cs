/*
 * Maps the profile JSON from Facebook, where the picture address sits two levels down as
 * picture.data.url.
 */
using Newtonsoft.Json;

namespace ZenlaDor.Models
{
	/// <summary>
	/// El perfil que devuelve Facebook.
	/// </summary>
	public class FacebookResponse
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("picture")]
		public PictureData Picture { get; set; }

		/// <summary>
		/// PictureData and Data mirror that nesting, so the address is read as Picture.Data.Url.
		/// </summary>
		public class PictureData
		{
			[JsonProperty("data")]
			public Data Data { get; set; }
		}

		public class Data
		{
			[JsonProperty("url")]
			public string Url { get; set; }
		}
	}
}
