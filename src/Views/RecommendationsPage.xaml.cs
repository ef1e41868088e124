/*
 * Fetches recommendations from the API client whenever the segmented control's selection changes,
 * then shows in ListViewHome only those whose event_relation contains the word for the chosen
 * segment: "antes", "durante" or "despues". The fetched list is held in a field that the three
 * filter methods read, so the fetch must finish before a filter runs. Each filter builds a new
 * collection and sets it as the list's item source. Tapping a row only clears the selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ZenlaDor.Models;
using ZenlaDor.ViewModels;
using Xamarin.Forms;
using ZenlaDor.Services;

namespace ZenlaDor.Views
{
    public partial class RecommendationsPage : ContentPage
    {
        RecommendationsPageViewModel recommendationsPageViewModel;
        private MiratixApiClient miratixApiClient;
        /// <summary>
        /// Last fetched recommendations, read by all three filter methods.
        /// </summary>
        private ObservableCollection<Recommendations> recommendationses;
        public RecommendationsPage()
        {
            InitializeComponent();
            Title = "Filtro Recomendaciones";
            miratixApiClient=new MiratixApiClient();
            // The view model is given the page itself and also becomes the page's binding context.
            this.BindingContext = recommendationsPageViewModel = new RecommendationsPageViewModel(this);
            // SegControl exists only after InitializeComponent has run, so the handler is attached
            // after that call.
            SegControl.ValueChanged += SegmentedControl_OnValueChanged;
        }
        
        /// <summary>
        /// Async void event handler; when the fetch fails the list is left unchanged and a message
        /// is shown.
        /// </summary>
        private async void SegmentedControl_OnValueChanged(object sender, EventArgs e)
        {
            // The field is replaced with a new empty collection on every change, so the count
            // check below passes and each segment change triggers a fresh fetch.
            recommendationses = new ObservableCollection<Recommendations>();
            try
            {
                if (recommendationses.Count < 1)
                {
                    recommendationses = await miratixApiClient.GetRecommendations();
                    // Segment index picks the filter: 0 for "antes", 1 for "durante", 2 for
                    // "despues"; any other index leaves the displayed list as it was.
                    switch (SegControl.SelectedSegment)
                    {
                        case 0:
                            FindAntesRecomm();
                            break;
                        case 1:
                            FindDuranteRecomm();
                            break;
                        case 2:
                            FindDespuesRecomm();
                            break;
                        default:
                            break;
                    }

                }
                else
                {
                    switch (SegControl.SelectedSegment)
                    {
                        case 0:
                            FindAntesRecomm();
                            break;
                        case 1:
                            FindDuranteRecomm();
                            break;
                        case 2:
                            FindDespuesRecomm();
                            break;
                        default:
                            break;
                    }
                }


            }
            catch (Exception)
            {
                // Exceptions from both the fetch and the filter methods are caught here.
                await DisplayAlert("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.", "OK");
            }

        }

        private void FindAntesRecomm()
        {
            var textoAnteriores = new ObservableCollection<Recommendations>();
            foreach (var item in recommendationses)
            {
                // Case-insensitive substring match on event_relation; a null event_relation is
                // skipped.
                if (item.event_relation?.ToLower().Contains("antes") == true)
                {

                    // Each item is tested on its own, so an entry whose event_relation is "Antes y
                    // durante" appears under both segment 0 and segment 1.
                    textoAnteriores.Add(item);
                }
            }
            // A new collection is assigned instead of editing the old one, so the list shows only
            // this segment's matches.
            ListViewHome.ItemsSource = textoAnteriores;

        }

        void FindDuranteRecomm()
        {
            var textoAnteriores = new ObservableCollection<Recommendations>();
            foreach (var item in recommendationses)
            {
                if (item.event_relation?.ToLower().Contains("durante") == true)
                {

                    textoAnteriores.Add(item);
                }
            }
            ListViewHome.ItemsSource = textoAnteriores;
        }

        void FindDespuesRecomm()
        {
            var textoAnteriores = new ObservableCollection<Recommendations>();
            foreach (var item in recommendationses)
            {
                if (item.event_relation?.ToLower().Contains("despues") == true)
                {
                    textoAnteriores.Add(item);
                }
            }
            ListViewHome.ItemsSource = textoAnteriores;
            
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem keeps the tapped row from staying highlighted, so tapping the
            // same row again counts as a new selection.
            ListViewHome.SelectedItem = null;
        }
    }
}
