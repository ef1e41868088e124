using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenlaDor.Tests
{
    public class ShelterTests : AppTest
    {
        string Open()
        {
            EnterAnonymous();
            Do("menu");
            return Do("tap Albergues");
        }

        List<string> Shelters(int? province = null)
        {
            lock (Data.Sync)
                return Data.Table("safe_locations").Where(s => province == null || (int)s["province_id"] == province)
                    .Select(s => s["name"] + " | " + s["address1"]).ToList();
        }

        static List<string> Lines(string screen, string kind) =>
            screen.Split('\n').Where(l => l.StartsWith(kind)).Select(l => l.Substring(kind.Length)).ToList();

        static List<string> Labels(string screen) => Lines(screen, "  pin: ").Select(p => p.Substring(0, p.LastIndexOf(" ("))).ToList();

        static List<string> Rows(string screen) => Lines(screen, "* row: ic_location_red.png | ").Select(r => r.Replace(" | ic_arrow_gray.png", "")).ToList();

        static double[] Place(string line)
        {
            var m = Regex.Match(line, @"(-?[\d.]+), (-?[\d.]+)");
            return new[] { double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) };
        }

        [Fact]
        public void MapShowsProvinceThenEveryPageOnce()
        {
            var screen = Open();
            Assert.Equal(Shelters(25), Labels(screen));
            screen = Until("pin: " + Shelters().Last() + " (", screen);
            // Four pages (the last one "4>;") at the test's own server address.
            Assert.Equal(Shelters().OrderBy(s => s), Labels(screen).OrderBy(s => s));
            Assert.All(Lines(screen, "  pin: ").Concat(Lines(screen, "  map region: ")).Select(Place), p =>
            {
                Assert.InRange(p[0], 17.5, 20);
                Assert.InRange(p[1], -72, -68);
            });
        }

        [Fact]
        public void ListPagesOnAndSearchesByProvince()
        {
            Open();
            // The first ten rows appear, and their ItemAppearing loads the next page.
            Assert.Equal(Shelters().Take(20), Rows(Do("tap Listado")));
            var shown = Shelters().Take(20).ToList();
            var azua = Shelters(2);
            // The server is gone: searching with no province shows the rows again and the next
            // page fails without ending the app; the search by province still works.
            Api.StopAsync().Wait();
            var screen = Do("tap ic_lupa_white.png");
            Assert.DoesNotContain("app error", screen);
            Assert.Equal(shown, Rows(screen));
            Do("pick Buscar por provincias=Azua");
            Assert.Equal(azua, Rows(Do("tap ic_lupa_white.png")));
        }

        [Fact]
        public void ListLoadsTheLastPageOnce()
        {
            lock (Data.Sync)
                Data.Table("safe_locations").RemoveRange(15, Data.Table("safe_locations").Count - 15);
            Open();
            Assert.Equal(Shelters(), Rows(Do("tap Listado")));
            // Searching with no province shows every row again; the last page is not fetched again.
            Assert.Equal(Shelters(), Rows(Do("tap ic_lupa_white.png")));
        }

        [Fact]
        public void TappedShelterShowsItsPin()
        {
            // A phone in Spanish writes a decimal comma; the server's "18.4242" is still 18.4242.
            CultureInfo.CurrentCulture = new CultureInfo("es-ES");
            // The map has drawn every page before the list is opened.
            Until("pin: " + Shelters().Last() + " (", Open());
            Do("tap Listado");
            var screen = Do("tap Hermanas Mirabal | Sector Centro");
            Assert.StartsWith("== LocationPage", screen);
            Assert.Equal(new[] { "Politécnico Hermanas Mirabal | Sector Centro (18.4242, -70.088)" }, Lines(screen, "  pin: "));
            Assert.Contains("map region: 18.4242, -70.088", screen);
        }
    }
}
