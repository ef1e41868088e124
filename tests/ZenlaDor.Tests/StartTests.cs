/*
 * Checks first run: the welcome page, anonymous entry that signs up a user and opens home, and the
 * alert when the chosen province is gone.
 */
using Xunit;

namespace ZenlaDor.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void FirstRunLandsOnWelcomePage()
        {
            var screen = Start();

            Assert.StartsWith("== WelcomePage", screen);
            Assert.Contains("Entrar directamente", screen);
        }

        [Fact]
        public void AnonymousEntrySignsUpAndOpensHome()
        {
            var screen = EnterAnonymous();

            Assert.StartsWith("== HomePage", screen);
            Assert.Contains("Alerta: Vaguada frontal del norte", screen);
            // The anonymous user is stored with province id as the string "25" and a null email.
            lock (Data.Sync)
                Assert.Contains(Data.Users, u => (string)u["province_id"] == "25" && (string)u["email"] == null);
        }

        [Fact]
        public void AnonymousEntryTellsWhenTheProvinceIsNotFound()
        {
            Start();
            Do("tap Entrar directamente");
            Do("pick Selecciona tu provincia=Santiago");
            // The province is removed after it is picked but before Continuar, so sign-up asks for
            // a province the server no longer has.
            lock (Data.Sync)
                Data.Table("provinces").RemoveAll(p => (string)p["name"] == "Santiago");
            Assert.Contains("alert: Error: Intentelo nuevamente mas tarde", Do("tap Continuar"));
        }
    }
}
