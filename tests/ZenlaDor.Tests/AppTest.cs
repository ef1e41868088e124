using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using MiratixApi;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Media;
using ZenlaDor.Host;

// Xamarin.Forms and AppCommonData are static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZenlaDor.Tests
{
    /// <summary>
    /// Each test gets its own API stand-in on a loopback port and its own cache folder, and runs
    /// the app on the host as ./start does.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        readonly string dataHome = Path.Combine(Path.GetTempPath(), "zenlador-test-" + Guid.NewGuid().ToString("N"));
        protected readonly WebApplication Api;
        protected readonly string ApiUrl;
        protected Phone Phone;

        protected AppTest()
        {
            Directory.CreateDirectory(dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            CrossConnectivity.Current.IsConnected = true;
            CrossMedia.Current.PhotoPath = null;
            CrossGeolocator.Current.Position = null;
            Api = ApiServer.Start("http://127.0.0.1:0");
            ApiUrl = Api.Urls.First();
        }

        protected ApiData Data => ApiServer.Data(Api);

        /// <summary>
        /// Starts (or restarts) the app; extra host options such as --alert go after --api.
        /// </summary>
        protected string Start(params string[] args)
        {
            Phone = Phone.Start(new[] { "--api", ApiUrl }.Concat(args).ToArray());
            return Phone.Screen;
        }

        protected string Do(string command) => Phone.Do(command);

        /// <summary>
        /// Shows the screen again until it holds the text, 30 s at most (pages that load without
        /// a busy sign).
        /// </summary>
        protected string Until(string text, string screen = null)
        {
            var end = DateTime.Now.AddSeconds(30);
            screen = screen ?? Do("show");
            while (!screen.Contains(text) && DateTime.Now < end)
                screen = Do("show");
            return screen;
        }

        /// <summary>
        /// From a first run to the home screen as an anonymous user of the given province.
        /// </summary>
        protected string EnterAnonymous(string province = "Santiago")
        {
            Start();
            Do("tap Entrar directamente");
            Do("pick Selecciona tu provincia=" + province);
            return Do("tap Continuar");
        }

        public void Dispose()
        {
            Api.StopAsync().Wait();
            try { Directory.Delete(dataHome, true); } catch (IOException) { }
        }
    }
}
