/*
 * View model for the shelter filter page; it sets the page title to "Albergues" and adds no state.
 */
using ZenlaDor.Services;
using FreshMvvm;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    public class AlberguesFilterPageViewModel:BaseViewModel
    {
        public AlberguesFilterPageViewModel(Page page) : base(page)
        {
            Title = "Albergues";
        }
    }
}
