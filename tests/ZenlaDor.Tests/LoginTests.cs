/*
 * Exercises the entry paths from the welcome page: e-mail login, password recovery, Facebook and
 * Twitter sign-ins that go on to a province page, Google sign-in results, and the required-field
 * checks. SignUp holds the steps both social sign-ins share. It ends by checking that the server
 * recorded the user with the chosen province.
 */
using Xunit;

namespace ZenlaDor.Tests
{
    public class LoginTests : AppTest
    {
        [Fact]
        public void EmailLoginOpensHome()
        {
            Start();
            Assert.StartsWith("== LoginPage", Do("tap Iniciar sesión"));
            Do("type Correo=ana@example.com");
            Do("type Contraseña=clave123");

            // The login tap returns a screen that Until keeps refreshing until the home rows have
            // loaded.
            Assert.StartsWith("== HomePage", Until("Alerta:", Do("tap Iniciar sesión")));
            Assert.Contains("Ana Martínez", Do("menu"));
        }

        [Fact]
        public void ForgottenPasswordReturnsToWelcome()
        {
            Start();
            Do("tap Iniciar sesión");
            Assert.StartsWith("== RecoverPasswordPage", Do("tap Olvidó su contraseña"));

            Assert.Contains("alert: Mensaje: Verifique su correo electronico", Do("tap Enviar"));
            Assert.StartsWith("== WelcomePage", Do("tap OK"));
        }

        [Fact]
        public void FacebookSignInSignsUp()
        {
            Start();
            Assert.StartsWith("== LoginFacebookPage", Do("tap ic_logo_facebook.png"));
            SignUp("Luis Pérez", "luis@example.com");
        }

        [Fact]
        public void TwitterSignInSignsUp()
        {
            Start();
            Assert.StartsWith("== LoginTwiterPage", Do("tap ic_logo_twitter.png"));
            SignUp("Rosa Díaz", "rosa@example.com");
        }

        [Fact]
        public void GoogleSignInShowsResult()
        {
            Start();
            Do("tap ic_logo_google.png");
            Assert.StartsWith("== AuthenticatorPage", Do("tap Google"));
            Assert.Contains("alert: Authentication Results: Token = token-", Do("signin Gil gil@example.com"));

            Do("tap OK");
            Do("tap Google");
            // Going back from the sign-in without signing in reports that nothing was
            // authenticated.
            Assert.Contains("alert: Authentication Results: Not authenticated", Do("back"));
        }

        [Fact]
        public void EmptyFieldsRefused()
        {
            Start();
            Do("tap Iniciar sesión");
            // Both fields are required: an empty form and an e-mail-only form are refused alike.
            Assert.Contains("alert: Mensaje: Todos los campos son obligatorios", Do("tap Iniciar sesión"));
            Do("tap OK");
            Do("type Correo=ana@example.com");
            Assert.Contains("alert: Mensaje: Todos los campos son obligatorios", Do("tap Iniciar sesión"));
            Do("tap OK");

            Do("back");
            Do("tap Entrar directamente");
            // Continuing without a province raises an alert, and after OK the same page stays
            // open.
            Assert.Contains("alert: Mensaje: Selecione una provincia porfavor", Do("tap Continuar"));
            Assert.StartsWith("== AvoidRegisterPage", Do("tap OK"));
            lock (Data.Sync)
                Assert.Single(Data.Users);
        }

        void SignUp(string name, string email)
        {
            Assert.StartsWith("== AddProvincePage", Do("signin " + name + " " + email));
            // Continuing before a province is picked is refused with this message, and the page
            // stays.
            Assert.Contains("alert: Mensaje: Verifique su conexion los datos introducidos y intentelo denuevo.", Do("tap Continuar"));
            Do("tap OK");
            Do("pick 1=La Vega");
            Assert.StartsWith("== HomePage", Until("Alerta:", Do("tap Continuar")));
            Assert.Contains(name, Do("menu"));
            lock (Data.Sync)
                Assert.Contains(Data.Users, u => (string)u["email"] == email && (string)u["name"] == name && (string)u["province_id"] == "13");
        }
    }
}
