/*
 * Gives the master page a view model with only the base behavior.
 */
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    public class MasterPageViewModel : BaseViewModel
    {
        public MasterPageViewModel(Page page) : base(page)
        {
        }
    }
}
