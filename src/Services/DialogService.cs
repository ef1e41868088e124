using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaDor.Services
{
    /// <summary>
    /// Muestra mensajes al usuario sobre la pagina actual.
    /// </summary>
    public class DialogService
    {
        /// <summary>
        /// Alerta con un solo boton; termina cuando el usuario la cierra.
        /// </summary>
        public async Task ShowMessage(string title, string message)
        {
            await Application.Current.MainPage.DisplayAlert(title, message, "OK");
        }
    }
}
