/*
 * Binds HistoryEventsViewModel and, on appearance, fills the event type picker with names fetched
 * from the API. The picker's item count serves as a done flag, so later appearances skip the
 * fetch. When the device is offline or the fetch returns null, an alert is shown and the picker
 * stays empty, so the next appearance tries again. The view model's IsBusy is true while the
 * picker is being filled.
 */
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
	public partial class HistoryEventsPage : ContentPage
	{
		HistoryEventsViewModel historyEventsViewModel;
		MiratixApiClient miratixApiClient;

		public HistoryEventsPage()
		{
			InitializeComponent();
			miratixApiClient = new MiratixApiClient();
			BindingContext = historyEventsViewModel = new HistoryEventsViewModel(this);
		}

		/// <summary>
		/// Fills the event type picker once, as UpdateProfilePage fills its provinces; the view
		/// model reads the picked name through SelectText.
		/// </summary>
		protected async override void OnAppearing()
		{
			if (PickerEventType.Items.Count > 0)
				return;

			historyEventsViewModel.IsBusy = true;
			try
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					await DisplayAlert("Inconveniente", "Revise su conexion a internet", "ok");
					return;
				}

				List<EventTypesModel> eventTypes = await miratixApiClient.GetEventtypes("");
				if (eventTypes == null)
				{
					await DisplayAlert("Inconveniente", "Revise su conexion a internet", "ok");
					return;
				}

				foreach (var item in eventTypes)
					PickerEventType.Items.Add(item.Name);
			}
			catch (Exception)
			{
			}
			finally
			{
				// Because this is in finally, IsBusy is cleared on every exit: an early return,
				// success, or a swallowed exception.
				historyEventsViewModel.IsBusy = false;
			}
		}
	}
}
