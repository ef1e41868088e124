using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Forms;
using ZenlaDor.Services;
using ZenlaDor.ViewModels;

namespace ZenlaDor.Helpers
{
    /// <summary>
    /// Fills a page's province picker once, as UpdateProfilePage fills its own; the view models
    /// read the picked name through SelectText.
    /// </summary>
    public static class ProvincePicker
    {
        public static async Task Fill(Page page, Picker picker, BaseViewModel viewModel)
        {
            if (picker.Items.Count > 0)
                return;

            viewModel.IsBusy = true;
            try
            {
                var provinces = CrossConnectivity.Current.IsConnected ? await new MiratixApiClient().GetProvinces() : null;
                if (provinces == null)
                {
                    await page.DisplayAlert("Inconveniente", "Revise su conexion a internet", "ok");
                    return;
                }

                foreach (var item in provinces)
                    picker.Items.Add(item.Name);
            }
            finally
            {
                viewModel.IsBusy = false;
            }
        }
    }
}
