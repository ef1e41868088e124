/*
 * Checks MiratixApiClient against the per-test API server at ApiUrl. It tests that snake_case JSON
 * fields land on the model, and that failures come back to the caller as null, as empty text or as
 * a null response code rather than as exceptions. It also tests that requests keep their form.
 * Each test first points AppCommonData.UrlMiratixApi at the server, because the client builds
 * every URL from that static field.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reactive.Linq;
using Refit;
using Xunit;
using ZenlaDor.Interfaces;
using ZenlaDor.Services;

namespace ZenlaDor.Tests
{
    public class ApiClientTests : AppTest
    {
        [Fact]
        public void ReadsSnakeCaseAlert()
        {
            // This must be set before the call because the client reads the static at call time.
            // Test parallelization is disabled for the assembly, so no other test can change it
            // midway.
            AppCommonData.UrlMiratixApi = ApiUrl;
            var alert = new MiratixApiClient().GetAlert(8).Result;
            Assert.Equal(new System.DateTime(2026, 11, 18), alert.AlertDate);
            Assert.Equal("/uploads/alerts/8.png", alert.Image);
            Assert.Equal("Vaguada frontal del norte", alert.Event.Name);
            Assert.Equal("Vaguada frontal", alert.Event.EventTypes.Name);
            Assert.Equal(11, alert.Event.event_type_id);
            // Each province row is joined as "id level", so both the numeric id and the level text
            // are checked, and Assert.Equal on the sequences also checks their order.
            Assert.Equal(new[] { "18 amarillo", "15 amarillo", "14 verde", "20 verde", "9 verde" },
                alert.alert_provinces.Select(p => p.province_id + " " + p.alert_level));
        }

        [Fact]
        public void FailuresReachTheCallersAsTheyCheckThem()
        {
            AppCommonData.UrlMiratixApi = ApiUrl;
            var client = new MiratixApiClient();
            // An alert id the server does not hold yields null rather than a thrown exception.
            Assert.Null(client.GetAlert(99).Result);
            Assert.Contains("ya está registrado", client.PostForm("{\"user\":{\"email\":\"ana@example.com\"}}", "/signup").Result);
            Assert.Equal("", AppCommonData.response_code);
            Assert.Contains("\"auth_token\"", client.PostForm("{\"user\":{\"email\":\"eva@example.com\",\"province_id\":2}}", "/signup").Result);
            Assert.Equal("201", AppCommonData.response_code);
            // From here the base URL points at a loopback port the tests never open, so each call
            // below fails to connect. Each method is checked for the value it hands back on that
            // failure.
            AppCommonData.UrlMiratixApi = "http://127.0.0.1:1";
            Assert.Null(client.GetLastAlert().Result);
            Assert.Null(client.GetRecommendations().Result);
            Assert.Equal("", client.Get("/tips").Result);
            Assert.Null(client.GetSafe_locations(AppCommonData.UrlMiratixApi + "/safe_locations").Result);
            client.Put("{\"device\":\"t\"}", "/users/1").Wait();
            // After the failed Put the shared response code is null, not the "201" left by the
            // earlier signup.
            Assert.Null(AppCommonData.response_code);
            Assert.Null(client.PostReport("{\"description\":\"Arbol caido\"}", "/reports").Result);
        }

        [Fact]
        public void RequestsAndAnswersKeepTheirForm()
        {
            AppCommonData.UrlMiratixApi = ApiUrl;
            var client = new MiratixApiClient();
            // A Refit client built from the same interface with Newtonsoft serialization must
            // accept the signup form just as the hand-written client does.
            var api = RestService.For<IMiratixApiClient>(ApiUrl, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            Assert.Contains("\"auth_token\"", api.PostForm("{\"user\":{\"email\":\"eva@example.com\",\"province_id\":2}}", "/signup").Result);
            // GetSafeLocations returns an observable, and Wait() blocks for its last value, a list
            // whose first entry is checked.
            Assert.Equal("Liceo Francisco del Rosario Sánchez", client.GetSafeLocations(null).Wait()[0].name);
            // The weather layer must come back byte for byte equal to a plain HttpClient download
            // of the same file.
            Assert.Equal(new HttpClient().GetByteArrayAsync(ApiUrl + "/mapa_clima.gif").Result, client.GetWeatherLayer(ApiUrl + "/mapa_clima.gif").Result);

            // The geocoding request, caught by a proxy, under a culture that writes 18,5.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var (culture, system) = (CultureInfo.CurrentCulture, HttpClient.DefaultProxy);
            // HttpClient instances without their own proxy now send through the listener, which
            // reads only the first request line and then closes the connection.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            CultureInfo.CurrentCulture = new CultureInfo("es-ES");
            var call = client.GetLocationByGoogle(18.5, -69.9);
            // The culture is restored right after the call starts, so the URL must already have
            // been formatted under es-ES, where 18.5 prints as 18,5.
            CultureInfo.CurrentCulture = culture;
            string request;
            using (var socket = proxy.AcceptTcpClient())
                request = new StreamReader(socket.GetStream()).ReadLine();
            proxy.Stop();
            // Waiting for the call before restoring the process-wide proxy keeps the swap from
            // leaking into later requests.
            call.Wait();
            HttpClient.DefaultProxy = system;
            // The coordinates must use a dot whatever the culture, since a comma would blur the
            // separator between latitude and longitude.
            Assert.Contains("latlng=18.5,-69.9&", request);
        }
    }
}
