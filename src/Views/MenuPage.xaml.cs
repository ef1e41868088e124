/*
 * Sets up the menu page with a view model as its binding context and, each time the page appears,
 * picks the profile image from cached login state. Flags in the local cache choose which
 * secure-cache account record supplies the avatar URL; otherwise the generic image is shown.
 */
using System;
using Akavache;
using ZenlaDor.Models;
using System.Reactive.Linq;
using ZenlaDor.ViewModels;
using Xamarin.Forms;

namespace ZenlaDor.Views {
	public partial class MenuPage : ContentPage {
		MenuPageViewModel menuPageViewModel;
		public MenuPage ()
		{
			InitializeComponent ();
			// The view model receives this page instance.
			BindingContext = menuPageViewModel = new MenuPageViewModel (this);

		}
		void ListView_OnItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection lets the same row be selected again on its next tap.
			ListViewM.SelectedItem = null;
		}
			
		protected async override void OnAppearing ()
		{
			try {
				// A missing key makes GetObject throw, so control jumps to the empty catch and the
				// image keeps its current source.
				bool isFb = await BlobCache.LocalMachine.GetObject<bool> ("IsFacebookUser");
				bool isGoogle = await BlobCache.LocalMachine.GetObject<bool> ("IsGoogleUser");
				bool isTwiter = await BlobCache.LocalMachine.GetObject<bool> ("IsTwiterUser");

				// Facebook is checked first, then Twitter, then Google, so if several flags are
				// true the earliest wins.
				if (isFb) {
					
					Anonimus UserFb = await BlobCache.Secure.GetObject<Anonimus> ("UserAuthFacebook");
					CachedImageProfile.Source = !string.IsNullOrEmpty (UserFb.user.avatar_url)
						? UserFb.user.avatar_url
						: "profile_generic.png";
				} else if (isTwiter) {
					Anonimus UserTwiter = await BlobCache.Secure.GetObject<Anonimus> ("UserAuthTwiter");
					CachedImageProfile.Source = !string.IsNullOrEmpty (UserTwiter.user.avatar_url)
						? UserTwiter.user.avatar_url
						: "profile_generic.png";
				} else if (isGoogle) {
					Anonimus UserGoogle = await BlobCache.Secure.GetObject<Anonimus> ("UserAuthGoogle");
					CachedImageProfile.Source = !string.IsNullOrEmpty (UserGoogle.user.avatar_url)
						? UserGoogle.user.avatar_url
						: "profile_generic.png";
				} else {
					CachedImageProfile.Source = "profile_generic.png";
				}
			} catch (Exception) {
			}
		}
	}
}
