/*
 * Opens each menu section as an anonymous user and checks what it shows. The sections are notices,
 * weather under a Spanish culture, recommendations by phase, the weather map, the Info-Clima page,
 * tips added while the page is open, and profile editing. Several tests stop the server partway to
 * see the error alert that follows. Weather also reads the page's view model through
 * App.Master.Detail, for values the screen does not show.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using ZenlaDor.ViewModels;

namespace ZenlaDor.Tests
{
    public class SectionTests : AppTest
    {
        /// <summary>
        /// Enters as an anonymous user, opens the menu and taps the section, returning the
        /// resulting screen.
        /// </summary>
        string Open(string section)
        {
            EnterAnonymous();
            Do("menu");
            return Do("tap " + section);
        }

        [Fact]
        public void Notices()
        {
            Assert.Contains("row: ic_avisos.png | Suspensión de docencia", Open("Avisos"));
            var screen = Do("tap Suspensión de docencia");
            Assert.StartsWith("== NoticeDetail", screen);
            Assert.Contains("MINERD", screen);
            Assert.Contains("El Ministerio de Educación suspende la docencia", screen);
        }

        [Fact]
        public void Weather()
        {
            // A phone in Spanish writes a decimal comma; the server's "31.5" is still 31.5.
            CultureInfo.CurrentCulture = new CultureInfo("es-ES");
            var screen = Open("Estado del tiempo");
            // The expected date uses es-ES day and month names with a double space before the
            // year, and only its first letter is raised to upper case.
            var date = DateTime.Now.ToString("dddd dd MMMM  yyyy", new CultureInfo("es-ES"));
            // The temperature shows as 32 under es-ES, the rounded form of the server's value.
            Assert.Contains("  Santiago\n  32\n  °\n  " + char.ToUpper(date[0]) + date.Substring(1), screen);
            // The page shows no humidity and keeps its province list hidden; its view model holds both.
            var model = (WeatherPageViewModel)((NavigationPage)App.Master.Detail).CurrentPage.BindingContext;
            Assert.Equal("65", model.Humid);
            // The list must cover 32 distinct province names, counted after Distinct so repeated
            // entries per province do not matter.
            Assert.Equal(32, model.ItemsWeather.Select(w => w.province.Name).Distinct().Count());
        }

        [Fact]
        public void Recommendations()
        {
            // The page opens with no rows until a phase tab (Antes, Durante or Despues) is tapped.
            Assert.DoesNotContain("row:", Open("Recomendaciones"));
            Assert.Contains("Permanezca en un lugar seguro", Do("tap Durante"));
            Assert.Contains("Hierva el agua antes de beberla", Do("tap Despues"));
            var screen = Do("tap Antes");
            Assert.Contains("Prepare su mochila de emergencia", screen);
            // Each tab replaces the list: after Antes, the Durante item is gone.
            Assert.DoesNotContain("Permanezca", screen);
            screen = Do("tap mochila");
            Assert.StartsWith("== RecommendationsDetailPage", screen);
            Assert.Contains("Qué hacer antes", screen);
            // Sharing a recommendation puts a share line on the screen.
            Assert.Contains("share: ", Do("tap Compartir"));
            Do("back");
            Assert.StartsWith("== FilterRecommendationsPage", Do("tap ic_lupa_white.png"));
            // The server is out when the filter runs.
            Api.StopAsync().Wait();
            Assert.Contains("alert: Mensaje: Inconveniente al cargar la informacion intentelo de nuevo.", Do("tap Buscar"));
        }

        [Fact]
        public void WeatherMap()
        {
            // The map page shows the GIF from the API base URL in a web view.
            Assert.Contains("web: " + ApiUrl + "/mapa_clima.gif", Open("Mapa meteorológico"));
        }

        [Fact]
        public void InfoClima()
        {
            Open("Info-Clima");
            // The button opens the Info-Clima page in the browser rather than inside the app.
            Assert.Contains("browser: http://dr-obs.ccny.cuny.edu/", Do("tap Ver Página Web"));
        }

        [Fact]
        public void Tips()
        {
            Assert.Contains("row: Agua potable", Open("Tips Informativos"));
            lock (Data.Sync)
                Data.Table("tips").Add(new JObject { ["id"] = 5, ["name"] = "Radio de pilas", ["description"] = "Tenga una radio." });
            // Refresh reloads tips from the server, so a tip added after the page opened appears
            // without leaving it.
            Assert.Contains("row: Radio de pilas", Do("tap refresh"));
            var screen = Do("tap Agua potable");
            Assert.Contains("image " + ApiUrl + "/uploads/tips/1.png", screen);
            Assert.DoesNotContain("No hay image", screen);
            Do("back");
            screen = Do("tap Documentos importantes");
            Assert.StartsWith("== TipsInformationDetailPage", screen);
            // The second tip shows the placeholder text where the first showed its image URL.
            Assert.Contains("No hay image", screen);
        }

        [Fact]
        public void Profile()
        {
            Open("Configuración");
            Do("tap Editar Perfil");
            Do("pick Selecciona tu provincia=Azua");
            Assert.StartsWith("== ProfileConfigPage", Do("tap Actualizar"));
            lock (Data.Sync)
            {
                var azua = Data.Table("provinces").Single(p => (string)p["name"] == "Azua")["id"];
                // The last user on the server must now hold Azua's province id, compared as ints.
                Assert.Equal((int)azua, (int)Data.Users.Last()["province_id"]);
            }
            Do("tap Editar Perfil");
            Api.StopAsync().Wait();
            // With the server stopped, the update fails with the connection message and the page
            // stays.
            Assert.Contains("alert: Mensaje: Verifique su conexion los datos introducidos y intentelo denuevo.", Do("tap Actualizar"));
            Do("tap OK");
            Do("back");
            // Cerrar Sesión returns to the welcome page even while the server is down.
            Assert.StartsWith("== WelcomePage", Do("tap Cerrar Sesión"));
        }
    }
}
