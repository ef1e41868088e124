/*
 * Builds a weather page whose binding context is a view model given this page, loads a fixed
 * forecast URL into the Browser control, and clears list selections right away.
 */
using System;
using ZenlaDor.ViewModels;
using Xamarin.Forms;

namespace ZenlaDor.Views
{
	public partial class WeatherPage : ContentPage
	{
		private WeatherPageViewModel weatherPageViewModel;

		public WeatherPage()
		{
			InitializeComponent();

			this.BindingContext = weatherPageViewModel = new WeatherPageViewModel(this);
			this.Browser.Source = "http://www.onamet.gov.do/m/pdto/08w-wprono/01w-wpronostico-general.php";

		}

		async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
		{
		}

		async void OnTapDown(object sender, EventArgs e)
		{
		}

		void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Resetting the selection leaves no row highlighted, so tapping the same row again
			// still counts as a new selection.
			ListVieWeather.SelectedItem = null;
		}
	}
}
