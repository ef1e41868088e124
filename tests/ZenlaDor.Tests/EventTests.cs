/*
 * Walks the Eventos section as an anonymous user. It checks the event list with one icon per event
 * type, a detail page and its filter page, and then a history search by date range and event type.
 */
using System;
using Xunit;

namespace ZenlaDor.Tests
{
    public class EventTests : AppTest
    {
        [Fact]
        public void Events()
        {
            EnterAnonymous();
            Do("menu");

            var screen = Do("tap Eventos");
            Assert.Contains("row: ic_vaguada_frontal.png | Vaguada frontal del norte", screen);
            Assert.Contains("row: ic_tsunami.png | Deslizamiento en Bonao", screen);
            Assert.Contains("row: ic_tormenta_tropical.png | Tormenta Tropical Kirk", screen);
            Assert.Contains("row: ic_huracan.png | Huracán Erika", screen);
            Assert.Contains("row: ic_inundacion.png | Inundaciones en el Cibao", screen);
            // The Terremoto event is absent from this list.
            Assert.DoesNotContain("Terremoto", screen);

            Do("tap Tormenta Tropical Kirk");
            // The detail page loads without a busy sign, so the screen is shown again until its
            // date text appears.
            screen = Until("Viernes 02 octubre");
            Assert.StartsWith("== EventDetailPage", screen);
            Assert.Contains("  rojo", screen);
            screen = Do("tap Filtro");
            Assert.StartsWith("== AlertEventFilterPage: Filtro Eventos", screen);
            Assert.Contains("segment: Eventos (selected)", screen);
            Do("back");
            Do("back");

            Do("tap Historial de eventos");
            Do("date 1=2026-01-01");
            Do("date 2=2026-12-31");
            // Type Vaguada finds the Caribbean trough but not the frontal one, whose type is
            // "Vaguada frontal". This shows that the search matches the event type and not the
            // name text.
            Do("pick Tipo de evento=Vaguada");
            screen = Do("tap Buscar");
            Assert.Contains("row: ic_vaguada.png | Vaguada sobre el Caribe", screen);
            Assert.DoesNotContain("Vaguada frontal del norte", screen);
        }
    }
}
