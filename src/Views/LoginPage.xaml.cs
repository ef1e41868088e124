/*
 * Code-behind for a login page that binds a view model built with the page itself and, on
 * platforms other than iOS, shows a spacer box while an entry has focus.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using ZenlaDor.ViewModels;
using Akavache;
using FFImageLoading.Forms;

using Newtonsoft.Json;
using FreshMvvm;
using Xamarin.Auth;

namespace ZenlaDor.Views 
{
	public partial class LoginPage : ContentPage
	{
		LoginPageViewModel loginPageViewModel;

		public LoginPage ()
		{
            InitializeComponent();

            // The same view model instance serves as binding context and stays in the field.
            BindingContext = loginPageViewModel = new LoginPageViewModel(this);

		}

        void Entry_Focused(object sender, FocusEventArgs e)
        {

            if(Device.RuntimePlatform != Device.iOS){
                // The spacer is a third of the page width, so a 360-wide page gives 120.
                var entryH = Width / 3;
                BoxViewForceScroll.HeightRequest = entryH;
                BoxViewForceScroll.IsVisible = true;
            }
        }

        void Entry_Unfocused(object sender, FocusEventArgs e)
        {

            // Only platforms other than iOS hide the spacer, matching Entry_Focused.
            if (Device.RuntimePlatform != Device.iOS)
            {
                BoxViewForceScroll.IsVisible = false;
            }
        }
	}
}
