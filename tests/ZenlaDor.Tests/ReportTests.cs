/*
 * Covers the citizen report. An anonymous user is offered a sign-in instead of the form. A
 * signed-in user must describe the problem, may attach a photo and a location, and has the report
 * stored by the server. A last send after the server stops must show a connection error alert.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ZenlaDor.Tests
{
    public class ReportTests : AppTest
    {
        [Fact]
        public void AnonymousUserIsAskedToSignIn()
        {
            EnterAnonymous();
            Do("menu");
            var screen = Do("tap Reporte ciudadano");
            Assert.Contains("alert: Mensaje: Para poder enviar un reporte necesitas iniciar sesion con una red social [Ok, registrar] [No gracias]", screen);
            Assert.StartsWith("== HomePage", Do("tap No gracias"));
            Do("menu");
            Do("tap Reporte ciudadano");
            Assert.StartsWith("== WelcomePage", Do("tap Ok, registrar"));
        }

        [Fact]
        public void SignedInUserSendsReport()
        {
            Start();
            Do("tap Iniciar sesión");
            Do("type Correo:=ana@example.com");
            Do("type Contraseña:=clave123");
            Assert.StartsWith("== HomePage", Do("tap Iniciar sesión"));
            Do("menu");
            Do("tap Reporte ciudadano");
            // Sending with no description is refused before anything reaches the server.
            Assert.Contains("alert: Mensaje: Describa el problema por favor..", Do("tap Enviar"));
            Do("tap OK");

            var photo = Path.GetTempFileName();
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3, 4 });
            Do("type 1=Árbol caído en la calle");
            Do("photo " + photo);
            Assert.Contains("Imagen Tomada Correctamente", Do("tap ic_camara.png"));
            Do("tap OK");
            Do("location 19.45 -70.69");
            Assert.Contains("Gracias!. Hemos recibido su reporte", Do("tap Enviar"));
            File.Delete(photo);
            lock (Data.Sync)
            {
                var report = Data.Reports.Single();
                Assert.Equal("Árbol caído en la calle", (string)report["description"]);
                Assert.Equal(19.45, (double)report["lat"]);
                Assert.Equal(-70.69, (double)report["lng"]);
                // The photo is sent as a PNG data URI of the file's base64: the bytes 1, 2, 3, 4
                // encode to AQIDBA==.
                Assert.Equal("data:image/png;base64,AQIDBA==", (string)report["image_base64"]);
                // user_id is read as a string, so a numeric or a text JSON value both match.
                Assert.Equal("1", (string)report["user_id"]);
            }

            Do("menu");
            Do("tap Reporte ciudadano");
            Do("type 1=Semáforo apagado");
            // Stopping the server before this send makes it fail, and that failure must surface as
            // an alert.
            Api.StopAsync().Wait();
            Assert.Contains("alert: Mensaje: Inconveniente al conectarse al servidor", Do("tap Enviar"));
        }
    }
}
