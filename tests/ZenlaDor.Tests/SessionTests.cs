/*
 * Checks how a restarted app picks its session and its first screen. Seed writes the four session
 * flags and a user object into Akavache's caches under the application name AvakacheSample. Start
 * then relaunches the app, and the tests check its home page, a restored anonymous user, and the
 * detail pages opened by --alert and --aviso. Device reads the device value the server holds for a
 * user, and the Func overload of Until polls it because that value changes some time after the
 * start.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Akavache;
using Xunit;

namespace ZenlaDor.Tests
{
    public class SessionTests : AppTest
    {
        [Fact]
        public void RestartRestoresAnonymousSession()
        {
            EnterAnonymous();
            string id;
            lock (Data.Sync)
            {
                var user = Data.Users.Last();
                id = (string)user["id"];
                // The server's copy is changed so that a later restart shows whether the app
                // writes its own device value back.
                user["device"] = "server-copy";
            }

            Home();
            // The restored home page is the root, so back has nothing to return to.
            Assert.StartsWith("error: nothing to go back to", Do("back"));
            // A restart without --device-token leaves the server's device value as it was.
            Assert.Equal("server-copy", Device(id));

            Home("--device-token", "token-new");
            // With --device-token the new token reaches the server some time after the start, so
            // the test polls for it.
            Until(() => Device(id) == "token-new");
        }

        [Fact]
        public void NotificationOpensAlertOrNotice()
        {
            EnterAnonymous();

            // With a session already stored, --alert and --aviso open the matching detail page
            // directly.
            Shows("AlertDetailPage", "Vaguada frontal del norte", Start("--alert", "8"));
            Shows("NoticeDetail", "Oleaje peligroso en la costa atlántica", Start("--aviso", "2"));
        }

        [Fact]
        public void StartChoosesSessionByFlag()
        {
            Seed("IsFacebookUser", "UserAuthFacebook", "Fe Facebook", "ana@example.com", "token-ana");
            Home("--device-token", "fb-token");
            Assert.Contains("Fe Facebook", Do("menu"));
            Until(() => Device("1") == "fb-token");

            Seed("IsTwiterUser", "UserAuthTwiter", "Tere Twitter");
            Home();
            Assert.Contains("Tere Twitter", Do("menu"));

            Seed("IsGoogleUser", "UserAuthGoogle", "Gil Google");
            Home();
            Assert.Contains("Gil Google", Do("menu"));

            Seed("IsAnmymousUserLogin", "AnonymousUser", "anonimus");
            // keep writes only the Facebook flag, so the anonymous flag stays true as well; with
            // both set, the Facebook session is the one restored.
            Seed("IsFacebookUser", "UserAuthFacebook", "Fe Facebook", keep: true);
            Home();
            Assert.Contains("Fe Facebook", Do("menu"));
        }

        [Fact]
        public void NotificationScreenBySessionFlag()
        {
            foreach (var (flag, key) in new[] { ("IsFacebookUser", "UserAuthFacebook"), ("IsTwiterUser", "UserAuthTwiter"), ("IsGoogleUser", "UserAuthGoogle") })
            {
                Seed(flag, key, key);
                Shows("AlertDetailPage", "Vaguada frontal del norte", Start("--alert", "8"));
                Shows("NoticeDetail", "Oleaje peligroso en la costa atlántica", Start("--aviso", "2"));
            }

            // Given both --alert and --aviso, the alert detail is the page shown.
            Shows("AlertDetailPage", "Vaguada frontal del norte", Start("--alert", "8", "--aviso", "2"));
        }

        // Stores a session as the sign-in does; only `flag` is true unless keep.
        static void Seed(string flag, string key, string name, string email = "x@example.com", string device = "host-device-token", bool keep = false)
        {
            BlobCache.ApplicationName = "AvakacheSample";
            // Without keep, all four flags are written: true for flag and false for the rest. With
            // keep, only flag itself is written, as true.
            foreach (var f in new[] { "IsAnmymousUserLogin", "IsFacebookUser", "IsGoogleUser", "IsTwiterUser" })
                if (!keep || f == flag)
                    BlobCache.LocalMachine.InsertObject(f, f == flag).Wait();
            var user = new { id = "1", name, email, province_id = "25", device };
            // The user goes into BlobCache.Secure under the session key while the flags go into
            // LocalMachine. Each Wait() makes the write finish before the app is started.
            BlobCache.Secure.InsertObject(key, new { user }).Wait();
        }

        void Home(params string[] args) => Shows("HomePage", "Alerta:", Start(args));

        void Shows(string page, string text, string screen)
        {
            screen = Until(text, screen);
            // The header must name the page followed by a colon, so a page whose name merely
            // starts with another's does not pass.
            Assert.StartsWith("== " + page + ":", screen);
            Assert.Contains(text, screen);
        }

        string Device(string id)
        {
            lock (Data.Sync)
                return (string)Data.Users.First(u => (string)u["id"] == id)["device"];
        }

        /// <summary>
        /// Checks the condition every 100 ms and fails the test with "timed out" once 30 seconds
        /// pass without it holding.
        /// </summary>
        static void Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < 30, "timed out");
                Thread.Sleep(100);
            }
        }
    }
}
