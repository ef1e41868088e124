/*
 * Content page that loads its XAML layout, then binds to a view model built with a reference to
 * itself.
 */
using Xamarin.Forms;

using ZenlaDor.ViewModels;

namespace ZenlaDor.Views
{
    public partial class ObservatoryPage : ContentPage
    {
        ObservatoryPageViewModel observatoryPageViewModel;

        public ObservatoryPage()
        {
            InitializeComponent();
            // One instance is both kept in the field and used as the binding source.
            BindingContext = observatoryPageViewModel = new ObservatoryPageViewModel(this);
        }
    }
}
