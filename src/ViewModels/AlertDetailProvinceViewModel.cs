/*
 * Holds the affected-provinces list a caller passes in, for the province page to bind to. The
 * constructor first sets an empty collection and then replaces it with the one given, raising a
 * change notice both times.
 */
using ZenlaDor.Models;
using FreshMvvm;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
   public class AlertDetailProvinceViewModel:BaseViewModel
    {

        private ObservableCollection<alert_provinces> alertProvinceses;

        public ObservableCollection<alert_provinces> ListProvinceAfectadas
        {
            get { return alertProvinceses; }
            set
            {
                alertProvinceses = value;
                RaisePropertyChanged("ListProvinceAfectadas");
            }
        }



        public AlertDetailProvinceViewModel(Page page,ObservableCollection<alert_provinces> listProvinceAfectadas) : base(page)
        {
            ListProvinceAfectadas = new ObservableCollection<alert_provinces>();
            // A null argument leaves the list null rather than empty.
            ListProvinceAfectadas = listProvinceAfectadas;
           
        }
    }
}
