/*
 * Welcome screen whose view model is built with the page itself and bound as its context; each
 * time the page appears it hides the navigation bar and lifts the item stack.
 */
using Xamarin.Forms;
using ZenlaDor.ViewModels;

namespace ZenlaDor.Views
{
    public partial class WelcomePage : ContentPage
    {
        WelcomePageViewModel welcomePageViewModel;

        public WelcomePage()
        {
            InitializeComponent();
            BindingContext = welcomePageViewModel = new WelcomePageViewModel(this);
        }

        protected override void OnAppearing()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // Every idiom except tablet, phones included, lifts the stack 75 units; tablets lift
            // it 30.
            if (Device.Idiom != TargetIdiom.Tablet)
            {
                StackLayoutItems.TranslationY = -75;
            }
            else
            {
                StackLayoutItems.TranslationY = -30;
            }
        }
    }
}
