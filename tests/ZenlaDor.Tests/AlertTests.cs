using System;
using Xunit;

namespace ZenlaDor.Tests
{
    public class AlertTests : AppTest
    {
        [Fact]
        public void LastFive()
        {
            EnterAnonymous();
            Do("menu");

            var screen = Do("tap Alertas");
            Assert.StartsWith("== AlertPage: Últimas Alertas", screen);
            Assert.Contains("row: ic_vaguada_frontal.png | Vaguada frontal del norte", screen);
            Assert.Contains("row: ic_tsunami.png | Deslizamiento en Bonao", screen);
            Assert.Contains("row: ic_tormenta_tropical.png | Tormenta Tropical Kirk", screen);
            Assert.Contains("row: ic_huracan.png | Huracán Erika", screen);
            Assert.Contains("row: ic_inundacion.png | Inundaciones en el Cibao", screen);
            Assert.DoesNotContain("Incendio", screen);

            Do("tap Deslizamiento en Bonao");
            screen = Until("Riesgo de deslizamientos");
            Assert.StartsWith("== AlertDetailPage", screen);
            Do("back");
            Assert.StartsWith("== AlertHistoryPage: Historial de alertas", Do("tap Historial de alertas"));
        }

        [Fact]
        public void Detail()
        {
            EnterAnonymous();

            Do("tap Alerta: Vaguada frontal");
            var screen = Until("row: Manténgase fuera del agua");
            Assert.StartsWith("== AlertDetailPage", screen);
            Assert.Contains("Miércoles 18 noviembre", screen);
            Assert.Contains("Los bañistas deben permanecer fuera del agua.", screen);
            Assert.Contains("image " + ApiUrl + "/uploads/alerts/8.png", screen);
            Assert.Contains("row: Asegure sus embarcaciones", screen);
            Assert.DoesNotContain("Prepare su mochila", screen);

            screen = Do("tap Provincias afectadas");
            Assert.StartsWith("== AlertDetailProvincePage", screen);
            Assert.Contains("row: ic_yellow_alert.png | Puerto Plata", screen);
            Assert.Contains("row: ic_green_alert.png | Espaillat", screen);
            Do("back");

            var shared = Do("tap Compartir").Split('\n')[0];
            Assert.StartsWith("share: ", shared);
            Assert.Contains("Los bañistas deben permanecer fuera del agua.", shared);
            Assert.EndsWith("| " + ApiUrl + "/uploads/alerts/8.png", shared);

            Do("tap Vaguada frontal del norte");
            Assert.StartsWith("== EventDetailPage", Until("Un frente frío y su vaguada"));

            // The alert is withdrawn from the server after the home page listed it.
            Do("back");
            Do("back");
            lock (Data.Sync)
                Data.Table("alerts").RemoveAll(a => (int)a["id"] == 8);
            Assert.Contains("alert: Mensaje: Inconveniente al conectarse al servidor [OK]", Do("tap Alerta: Vaguada frontal"));
        }

        [Fact]
        public void History()
        {
            EnterAnonymous();
            Do("menu");
            Do("tap Alertas");
            Do("tap Historial de alertas");
            Do("date 1=2026-01-01");
            Do("date 2=2026-06-30");
            Do("pick Buscar por provincias=Puerto Plata");

            var screen = Do("tap Buscar");
            Assert.Contains("row: ic_terremoto.png | Terremoto en la costa norte", screen);
            Assert.DoesNotContain("Vaguada frontal del norte", screen);
            Assert.DoesNotContain("Incendio", screen);
        }
    }
}
