/*
 * Covers the side menu, the about alert, the home summary and recovery after the network comes
 * back. The home screen shows one row each for the current alert, its event, a recommendation and
 * a tip. Adding an alert to the server's data and tapping refresh must change those rows. Menu
 * entries are read from screen lines starting with "* row:", keeping the text after the first " |
 * ".
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZenlaDor.Tests
{
    public class HomeTests : AppTest
    {
        [Fact]
        public void Menu()
        {
            Start();
            Do("tap ic_logo_facebook.png");
            Do("signin Luis Perez luis@example.com");
            Do("pick 1=Santiago");
            Do("tap Continuar");
            // After the social sign-in the home page loads asynchronously, so the test waits for
            // it before opening the menu.
            Until("== HomePage");

            var menu = Do("menu");
            Assert.StartsWith("== MenuPage", menu);
            Assert.Contains("  Luis Perez", menu);
            Assert.Contains("image profile_generic.png", menu);
            var titles = new[] { "Inicio", "Alertas", "Avisos", "Estado del tiempo", "Recomendaciones", "Albergues", "Eventos",
                "Mapa meteorológico", "Info-Clima RD", "Reporte ciudadano", "Tips Informativos", "Acerca de AlertaMIRATIX" };
            // Each menu line reads "* row: icon | title", so element 1 of the split is the title.
            // Assert.Equal also fixes their order.
            Assert.Equal(titles, menu.Split('\n').Where(l => l.StartsWith("* row:")).Select(l => l.Split(" | ")[1]));
            Assert.StartsWith("== ProfileConfigPage", Do("tap Configuración"));

            Do("menu");
            Do("tap Salir");
            Assert.StartsWith("== WelcomePage", Until("== WelcomePage"));
            // A fresh start after Salir lands on the welcome page again, so signing out also
            // cleared the stored session.
            Assert.StartsWith("== WelcomePage", Start());
        }

        [Fact]
        public void About()
        {
            EnterAnonymous();
            Do("menu");

            var screen = Do("tap Acerca de");
            Assert.Contains("alert: Acerca de AlertaMIRATIX: Sigue las alertas del MIRATIX descargando el App: AlertaMIRATIX para iOS y Android. [OK]", screen);
            Assert.StartsWith("== HomePage", Do("tap OK"));
        }

        [Fact]
        public void Home()
        {
            var screen = EnterAnonymous();
            Assert.Contains("row: ic_alert.png | Alerta: Vaguada frontal del norte | Vaguada frontal con lluvias", screen);
            Assert.Contains("row: ic_events.png | Evento: Vaguada frontal del norte", screen);
            Assert.Contains("row: ic_recommendation.png | Recomendaciones: Asegure sus embarcaciones", screen);
            Assert.Contains("row: ic_tips_information.png | Tips: Agua potable", screen);

            // The server's tables are shared with its request threads, so every change goes
            // through Data.Sync.
            lock (Data.Sync)
                Data.Table("alerts").Add(new JObject { ["id"] = 9, ["event_id"] = 3, ["alert_date"] = "2026-12-01", ["message"] = "Crecida del Yaque del Norte." });
            Do("tap refresh");
            // The row's text after the title is the message with " ..." appended, matched exactly.
            screen = Until("Alerta: Inundaciones en el Cibao | Crecida del Yaque del Norte. ...");
            Assert.Contains("Alerta: Inundaciones en el Cibao | Crecida del Yaque del Norte. ...", screen);
            Assert.Contains("Evento: Inundaciones en el Cibao", screen);
            Assert.Contains("Recomendaciones: Conozca su ruta de evacuación", screen);
            Assert.Contains("Tips: Agua potable", screen);

            Do("tap Alerta: Inundaciones");
            Assert.StartsWith("== AlertDetailPage", Until("  Crecida del Yaque del Norte."));
        }

        [Fact]
        public void HomeAfterOffline()
        {
            EnterAnonymous();
            Do("network off");

            // With the network off, refresh raises an alert instead of loading.
            Assert.Contains("alert: Message: No hay internet verifique su conexion [OK]", Do("tap refresh"));
            var screen = Do("tap OK");
            Assert.Contains("refresh (pull down)", screen);
            // Dismissing the alert must leave the pull-down refresh in place and no loading sign
            // behind, so the page is not stuck busy.
            Assert.DoesNotContain("[loading]", screen);

            Do("network on");
            Assert.StartsWith("== HomePage", Do("tap refresh"));
            Assert.Contains("Alerta: Vaguada frontal del norte", Until("Alerta: Vaguada frontal del norte"));
        }
    }
}
