/*
 * Backs a recommendations filter page that holds a text choice, a picker choice and a date range,
 * plus a command that fetches all recommendations from the API client. When the range is not today
 * to today, the command finds the first recommendation dated inside it. That match is kept only in
 * a local variable, and the text and picker values take no part in the command. Any failure shows
 * the generic error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenlaDor.Services;
using ZenlaDor.Models;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    public class FilterRecommendationsPageViewModel : BaseViewModel
    {

        DialogService dialogService;
        MiratixApiClient miratixApiClient;

        /// <summary>
        /// These backing fields are public, so writing them directly skips RaisePropertyChanged and
        /// any bound view will not refresh.
        /// </summary>
        public string selectTextSegmen;
        public string selectItemPicker;
        public DateTime dateTo;
        public DateTime dateFrom;
         
        Command filterRecommendationCommad;

        /// <summary>
        /// The dates are not set here, so they start at DateTime.MinValue until the view assigns
        /// them. That already differs from today, which makes the date branch run.
        /// </summary>
        public FilterRecommendationsPageViewModel(Page page) : base(page)
        {
            miratixApiClient = new MiratixApiClient();
            dialogService = new DialogService();
            Title = "Filtro recomendaciones";

        }

        public string SelectTextSegmen {
            get{ return selectTextSegmen; }
            set{ selectTextSegmen = value; RaisePropertyChanged("SelectTextSegmen");}
        }

        public string SelectItemPicker {
            get{ return selectItemPicker; }
            set{ selectItemPicker = value; RaisePropertyChanged("SelectItemPicker");}
        }

        public DateTime DateTo {
            get{ return dateTo; }
            set{ dateTo = value; RaisePropertyChanged("DateTo");}
        }

        public DateTime DateFrom {
            get{ return dateFrom; }
            set{ dateFrom = value; RaisePropertyChanged("DateFrom");}
        }

        public Command FilterRecommendationCommad {
            // Blocked while IsBusy is true, although this class never sets IsBusy itself.
            get{ return filterRecommendationCommad ?? (filterRecommendationCommad = new Command(async() => await ExecuteFilterRecommendationCommad(), () => !IsBusy));}

        }

        async Task ExecuteFilterRecommendationCommad()
        {
            // recomendationList is only initialised here as an empty list.
            var recomendationList = new List<Recommendations>();

            try {

                var recommendations = await miratixApiClient.GetRecommendations();

               
                // This reads the dateFrom field but the DateTo property; both hold the same values
                // the setters store.
                if (dateFrom.Date != DateTime.Now.Date || DateTo.Date != DateTime.Now.Date)
                {
                    // Inclusive on both ends, comparing dates only. FirstOrDefault returns just
                    // the earliest listed match, or null when none fall in the range.
                    var filterByDate = recommendations.FirstOrDefault(c => c.recommendation_date.Date >= DateFrom.Date && c.recommendation_date.Date <= DateTo.Date);
              
                }
        



            }catch (Exception e)
            {
                // This also catches a null recommendations result, whose FirstOrDefault call would
                // throw.
                await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
            }
        }


    }
}
