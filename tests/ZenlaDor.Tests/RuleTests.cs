/*
 * Checks the query rules of the alert and event histories, text truncation in
 * AlertHistoryPageViewModel, the icon each event type gets, home with no alerts, and the offline
 * alert of each section. Tests that need extra rows add them to the server's tables under
 * Data.Sync before the app starts. They then set the two date pickers and read the rows off the
 * screen. OpenHistory opens a section from the menu, taps its history button, and checks that the
 * first screen line ends with that button's title.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenlaDor.ViewModels;

namespace ZenlaDor.Tests
{
    public class RuleTests : AppTest
    {
        /// <summary>
        /// Uses the current culture's calendar and gives the history tests a one-day range that
        /// covers today.
        /// </summary>
        static string Today => DateTime.Now.ToString("yyyy-MM-dd");

        void OpenHistory(string section, string button)
        {
            Do("menu");
            Do("tap " + section);
            // A screen's first line is its header "== Page: title", so its ending names the page
            // reached.
            Assert.EndsWith(": " + button, Do("tap " + button).Split('\n')[0]);
        }

        [Fact]
        public void AlertHistoryQueries()
        {
            EnterAnonymous();
            OpenHistory("Alertas", "Historial de alertas");
            // Buscar with no dates chosen lists no rows.
            Assert.DoesNotContain("row:", Do("tap Buscar"));

            Do("date 1=2026-03-01");
            Do("date 2=2026-06-30");
            var screen = Do("tap Buscar");
            foreach (var name in new[] { "Terremoto en la costa norte", "Incendio en la Sierra", "Vaguada sobre el Caribe", "Inundaciones en el Cibao" })
                Assert.Contains(name, screen);
            Assert.DoesNotContain("Huracán Erika", screen);

            Do("date 1=2026-12-01");
            Do("date 2=2026-12-10");
            // A range with no records shows a single placeholder row rather than an empty list.
            Assert.Contains("row: No se encontraron registros.", Do("tap Buscar"));

            // Today's range with La Vega must list the events tied to that province and leave out
            // the earthquake.
            Do("date 1=" + Today);
            Do("date 2=" + Today);
            Do("pick Buscar por provincias=La Vega");
            screen = Do("tap Buscar");
            Assert.Contains("Inundaciones en el Cibao", screen);
            Assert.Contains("Deslizamiento en Bonao", screen);
            Assert.DoesNotContain("Terremoto", screen);
        }

        [Fact]
        public void EventHistoryQueries()
        {
            EnterAnonymous();
            OpenHistory("Eventos", "Historial de eventos");
            Do("date 1=2026-03-01");
            Do("date 2=2026-06-30");
            var screen = Do("tap Buscar");
            foreach (var name in new[] { "Terremoto en la costa norte", "Incendio en la Sierra", "Vaguada sobre el Caribe", "Inundaciones en el Cibao" })
                Assert.Contains(name, screen);
            Assert.DoesNotContain("Tormenta Tropical Kirk", screen);

            Do("date 1=" + Today);
            Do("date 2=" + Today);
            // Unlike the alert history, an event search over today's range with no type chosen
            // asks for a filter instead of listing.
            Assert.Contains("row: Tienes que selecionar algo para poder filtrar", Do("tap Buscar"));

            Do("pick Tipo de evento=Vaguada");
            screen = Do("tap Buscar");
            Assert.Contains("Vaguada sobre el Caribe", screen);
            // For today's range with type Vaguada, both trough events are listed.
            Assert.Contains("Vaguada frontal del norte", screen);

            Do("pick Tipo de evento=Tornado");
            Assert.Contains("row: No se encontraron registros.", Do("tap Buscar"));
        }

        [Fact]
        public void TextLimits()
        {
            var vm = new AlertHistoryPageViewModel(null);
            // setLenghtMessage keeps up to 60 characters and setLenghtTitle up to 30 before adding
            // " ...".
            string a60 = new string('a', 60), b30 = new string('b', 30);

            // A 60-character message still gets " ..." appended, and a 61-character one is cut to
            // 60 first. Titles gain " ..." only past 30, so 30 b's come back unchanged.
            Assert.Equal(a60 + " ...", vm.setLenghtMessage(a60));
            Assert.Equal(a60 + " ...", vm.setLenghtMessage(a60 + "z"));
            // Null and empty text both give the "No hay descripcion" placeholder, for messages and
            // titles alike.
            Assert.Equal("No hay descripcion", vm.setLenghtMessage(null));
            Assert.Equal("No hay descripcion", vm.setLenghtMessage(""));
            Assert.Equal(b30, vm.setLenghtTitle(b30));
            Assert.Equal(b30 + " ...", vm.setLenghtTitle(b30 + "z"));
            Assert.Equal("No hay descripcion", vm.setLenghtTitle(null));
        }

        [Fact]
        public void EventTypeIcons()
        {
            // Maps each event name to the icon its history row must show; the last four entries
            // are the events added below.
            var icons = new Dictionary<string, string>
            {
                ["Huracán Erika"] = "ic_huracan.png", ["Tormenta Tropical Kirk"] = "ic_tormenta_tropical.png",
                ["Inundaciones en el Cibao"] = "ic_inundacion.png", ["Terremoto en la costa norte"] = "ic_terremoto.png",
                ["Incendio en la Sierra de Bahoruco"] = "ic_incendio.png", ["Deslizamiento en Bonao"] = "ic_tsunami.png",
                ["Vaguada sobre el Caribe"] = "ic_vaguada.png", ["Vaguada frontal del norte"] = "ic_vaguada_frontal.png",
                ["Ciclón Uno"] = "ic_huracan.png", ["Tornado Dos"] = "ic_home_raining.png", ["Tsunami Tres"] = "ic_tsunami.png",
                ["Sequía Cuatro"] = "ic_huracan.png"
            };
            lock (Data.Sync)
            {
                // This adds an event type with id 12 outside the seeded types, and the map expects
                // its event's row to show ic_huracan.png.
                Data.Table("event_types").Add(new JObject { ["id"] = 12, ["name"] = "Sequía" });
                var added = new[] { ("Ciclón Uno", 2), ("Tornado Dos", 5), ("Tsunami Tres", 8), ("Sequía Cuatro", 12) };
                // The i-th added event gets id 9 + i, its own day in the searched year, and an
                // alert with the same id and date. That way both histories list it in the
                // full-year range.
                for (int i = 0; i < added.Length; i++)
                {
                    Data.Table("events").Add(new JObject { ["id"] = 9 + i, ["name"] = added[i].Item1, ["description"] = "d", ["date_ocurrence"] = "2026-01-1" + i, ["event_type_id"] = added[i].Item2, ["alert_level_id"] = 1 });
                    Data.Table("alerts").Add(new JObject { ["id"] = 9 + i, ["event_id"] = 9 + i, ["alert_date"] = "2026-01-1" + i, ["message"] = "m" });
                }
            }

            // The rows are seeded before the app starts, so its first loads already see them.
            EnterAnonymous();
            foreach (var (section, button) in new[] { ("Alertas", "Historial de alertas"), ("Eventos", "Historial de eventos") })
            {
                OpenHistory(section, button);
                Do("date 1=2026-01-01");
                Do("date 2=2026-12-31");
                var screen = Do("tap Buscar");
                foreach (var pair in icons)
                    Assert.Contains("row: " + pair.Value + " | " + pair.Key + " |", screen);
            }
        }

        [Fact]
        public void HomeWithoutAlert()
        {
            lock (Data.Sync)
                Data.Table("alerts").Clear();

            var screen = EnterAnonymous();
            Assert.Contains("row: ic_tips_information.png | Tips: Agua potable", screen);
            Assert.DoesNotContain("Alerta:", screen);
        }

        [Fact]
        public void OfflineMessages()
        {
            EnterAnonymous();
            Do("network off");
            // Alertas and Eventos share one offline message while Inicio has its own. After each
            // is dismissed, the page must list no rows.
            foreach (var (section, message) in new[] {
                ("Alertas", "alert: Internet: Revise su Conexion a internet... e intente denuevo [OK]"),
                ("Eventos", "alert: Internet: Revise su Conexion a internet... e intente denuevo [OK]"),
                ("Inicio", "alert: Message: No hay internet verifique su conexion [OK]") })
            {
                Do("menu");
                Assert.Contains(message, Do("tap " + section));
                Assert.DoesNotContain("row:", Do("tap OK"));
            }
        }
    }
}
