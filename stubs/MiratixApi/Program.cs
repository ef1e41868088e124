// Stands in for the MIRATIX REST API (a Rails server) that ZenlaDor reads through MiratixApiClient.
// Tests start it in-process: var app = ApiServer.Start("http://127.0.0.1:0"); its address is app.Urls.First();
// ApiServer.Data(app) is the state it keeps in memory (Users and Reports as stored, lists of JObject;
// every other list of data.json by name with Table("...")); lock Sync while reading it; then await app.StopAsync().
using System;
using Microsoft.Extensions.Hosting;

namespace MiratixApi
{
	public class Program
	{
		public static void Main(string[] args)
		{
			var url = "http://127.0.0.1:3000";
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--urls" && i + 1 < args.Length)
					url = args[++i];
				else if (args[i].StartsWith("--urls="))
					url = args[i].Substring("--urls=".Length);
			}

			var app = ApiServer.Start(url);
			Console.WriteLine("MiratixApi escuchando en " + string.Join(", ", app.Urls));
			app.WaitForShutdown();
		}
	}
}
