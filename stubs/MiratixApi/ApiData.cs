// Stands in for the MIRATIX API's database: the lists of data.json, kept in memory while the server runs.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiratixApi
{
	public class ApiData
	{
		readonly Dictionary<string, List<JObject>> tables;

		/// <summary>
		/// Held while reading or changing the lists.
		/// </summary>
		public readonly object Sync = new object();

		ApiData(Dictionary<string, List<JObject>> tables)
		{
			this.tables = tables;
		}

		public static ApiData Load(string path)
		{
			var root = (JObject)Parse(File.ReadAllText(path));
			return new ApiData(root.Properties().ToDictionary(p => p.Name, p => p.Value.Children<JObject>().ToList()));
		}

		/// <summary>
		/// Reads JSON keeping dates as the text they were written in; null when it is not JSON.
		/// </summary>
		public static JToken Parse(string text)
		{
			try
			{
				using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
					return JToken.ReadFrom(reader);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public List<JObject> Users => Table("users");

		public List<JObject> Reports => Table("reports");

		public List<JObject> Table(string name)
		{
			if (!tables.ContainsKey(name))
				tables[name] = new List<JObject>();
			return tables[name];
		}

		public JObject Find(string table, JToken id)
		{
			if (id == null || id.Type == JTokenType.Null)
				return null;
			return Table(table).FirstOrDefault(row => row["id"]?.ToString() == id.ToString());
		}
	}
}
