using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZenlaDor.ViewModels;
using Plugin.Connectivity;
using ZenlaDor.Services;
using ZenlaDor.Models;

namespace ZenlaDor.Views
{
    public partial class UpdateProfilePage : ContentPage
    {
        UpdateProfilePageViewModel updateProfilePageViewModel;
        MiratixApiClient miratixApiClient;
        List<ProvinceModel> AllProvinces { get; set; }
        public UpdateProfilePage()
        {
            InitializeComponent();

            miratixApiClient = new MiratixApiClient();

            // The page keeps its own reference to the model so OnAppearing can toggle IsBusy and
            // IsVisible.
            BindingContext = updateProfilePageViewModel = new UpdateProfilePageViewModel(this);
        }

        protected async override void OnAppearing()
        {
            // The picker and update button are hidden until the province list has loaded, and stay
            // hidden when it could not load.
            updateProfilePageViewModel.IsBusy = true;
            updateProfilePageViewModel.IsVisible = false;                   

            int index = 0;
            AllProvinces = new List<ProvinceModel>();

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {

                    AllProvinces = await miratixApiClient.GetProvinces();

                    if (AllProvinces == null)
                    {
                        await DisplayAlert("Inconveniente", "Revise su conexion a internet", "ok");
                        return;
                    }

                    // index tracks each province's position in the picker, so a match on
                    // AppCommonData.id_province_user selects that entry; with no match the picker
                    // keeps no selection. The items of an earlier appearance are cleared first.
                    PickerProvi.Items.Clear();
                    foreach (var Item in AllProvinces)
                    {
                        PickerProvi.Items.Add(Item.Name);
                        if (AppCommonData.id_province_user == Item.Id)
                        {
                            PickerProvi.SelectedIndex = index;
                        }
                        index++;
                    }

                }
                else
                {
                    await DisplayAlert("Inconveniente", "Revise su conexion a internet", "ok");
                    return;
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Inconveniente", "Revise su conexion a internet", "ok");
            }
            finally
            {
                updateProfilePageViewModel.IsBusy = false;
                updateProfilePageViewModel.IsVisible = PickerProvi.Items.Count > 0;
            }
        }

    }
}
