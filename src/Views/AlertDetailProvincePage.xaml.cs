/*
 * Displays the given alert_provinces collection through a view model bound as this page's context,
 * and clears the list's selection after each tap.
 */
using System.Collections.ObjectModel;
using ZenlaDor.Models;
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
    public partial class AlertDetailProvincePage : ContentPage
    {
        private AlertDetailProvinceViewModel alertDetailProvinceViewModel;

        public AlertDetailProvincePage(ObservableCollection<alert_provinces> listProvinceAfectadas)
        {
            InitializeComponent();
            // The view model gets both this page and the collection, and the field keeps the same
            // instance the bindings use.
            BindingContext = alertDetailProvinceViewModel = new AlertDetailProvinceViewModel(this,listProvinceAfectadas);
            
        }
        void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Resetting the selection stops a tapped row from staying highlighted.
            ListViewAfectadasProvince.SelectedItem = null;
        }
    }
}
