using System;
using System.Collections.Generic;
using ZenlaDor.Models;
using ZenlaDor.Services;
using ZenlaDor.ViewModels;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaDor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AvoidRegisterPage : ContentPage
	{
		AvoidRegisterPageViewModel avoidRegisterPageViewModel;
		MiratixApiClient miratixApiClient;

		public AvoidRegisterPage()
		{
			InitializeComponent();
			miratixApiClient = new MiratixApiClient();
			BindingContext = avoidRegisterPageViewModel = new AvoidRegisterPageViewModel(this);
		}

		/// <summary>
		/// Fills the province picker once, as UpdateProfilePage does; the view model reads the
		/// picked name through SelectText.
		/// </summary>
		protected async override void OnAppearing()
		{
			if (PickerProvi.Items.Count > 0)
				return;

			avoidRegisterPageViewModel.IsBusy = true;
			avoidRegisterPageViewModel.IsVisible = false;
			try
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					await DisplayAlert("Inconveniente", "Revise su conexion a internet", "ok");
					return;
				}

				List<ProvinceModel> allProvinces = await miratixApiClient.GetProvinces();
				if (allProvinces == null)
				{
					await DisplayAlert("Inconveniente", "Revise su conexion a internet", "ok");
					return;
				}

				foreach (var item in allProvinces)
					PickerProvi.Items.Add(item.Name);
			}
			catch (Exception)
			{
			}
			finally
			{
				avoidRegisterPageViewModel.IsBusy = false;
				avoidRegisterPageViewModel.IsVisible = true;
			}
		}
	}
}
