/*
 * Shows shelter locations from the safe_locations API as pins on a map, driven by a two-segment
 * control. Choosing segment 0 first loads the shelters of the user's province, clears the map and
 * centers it on the first one with coordinates, then starts a paged load of all shelters that
 * redraws the pins as pages arrive. Segment 1 only raises StopLoandData, which the paging loop
 * checks once per page. AlberguesItems is the shared list: each loader replaces it with a new
 * collection, and the pin-drawing methods read whatever it holds at that moment. A separate
 * message subscription clears the map and shows a single shelter.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZenlaDor.Models;
using Xamarin.Forms.Maps;
using System.Collections.ObjectModel;
using ZenlaDor.ViewModels;
using ZenlaDor.Services;
using ZenlaDor.CustonControls;

namespace ZenlaDor.Views
{
    public partial class LocationPage : ContentPage
    {
        #region Variables  
        /// <summary>
        /// Set false before a full load starts and true when segment 1 is chosen; loanData's paging
        /// loops read it to end early.
        /// </summary>
        bool StopLoandData { get; set; }
        MiratixApiClient miratixApiClient;
        DialogService dialogService;
        LocationPageViewModel locationPageViewModel;
        ObservableCollection<AlberguesModel> alberguesItems;
        /// <summary>
        /// Both loaders assign a new empty collection here before fetching, so the drawing methods
        /// always work from the most recent load's items.
        /// </summary>
        public ObservableCollection<AlberguesModel> AlberguesItems {
            get{
                return alberguesItems;
            }
            set{
                alberguesItems = value;
            }
        }
        /// <summary>
        /// Last page number parsed from the Link header of the first response; when it is 0 or 1
        /// the paging loops run no iterations.
        /// </summary>
        public int numberPge { get; set; }
        /// <summary>
        /// With its default of 0, loandAllPinsByProvince's check passes only while lastPositon's
        /// latitude is exactly 0.
        /// </summary>
        public double TOLERANCE { get; private set; }

        #endregion
        public LocationPage()
            {
                // Must run first, because SegControl and MyMap come from the XAML and are used
                // right after.
                this.InitializeComponent();
                miratixApiClient = new MiratixApiClient();
                dialogService = new DialogService();

                this.SegControl.ValueChanged += ValueChanged;
                BindingContext = locationPageViewModel = new LocationPageViewModel(this);

                // A "RefreshMapWithPoit" message from AlberguesPageViewModel carries one shelter;
                // every existing pin is removed and only that shelter is shown and centered.
                MessagingCenter.Subscribe<AlberguesPageViewModel, AlberguesModel>(this, "RefreshMapWithPoit", (sender, args) => {
                    IsBusy = true;
                    try {
                        MyMap.Pins.Clear();
                        if (string.IsNullOrEmpty(args.lat) && string.IsNullOrEmpty(args.lng)) {
                            return;
                        }

                        // Only the Pin inside this wrapper reaches the map; its Id and Url are not
                        // read here.
                        var CustomPinMapa = new CustomPinMap
                        {
                            Pin = new Pin
                            {
                                Position = new Position(Convert.ToDouble(args.lat, CultureInfo.InvariantCulture), Convert.ToDouble(args.lng, CultureInfo.InvariantCulture)),
                                Label = args.name,
                                Address = args.address1
                            },
                            Id = "lol",
                            Url = "www.google.com"
                        };
                        MyMap.Pins.Add(CustomPinMapa.Pin);

                        double zoomlevel = 13;
                        // At zoom level 13 the span is 360 / 2^13 = 360 / 8192 ≈ 0.044 degrees,
                        // used for both latitude and longitude.
                        double latlongdegrees = 360 / (Math.Pow(2, zoomlevel));
                        MyMap.MoveToRegion(new MapSpan(new Position(Convert.ToDouble(args.lat, CultureInfo.InvariantCulture), Convert.ToDouble(args.lng, CultureInfo.InvariantCulture)), latlongdegrees, latlongdegrees));

                    } catch (Exception) {
                    }
                    finally {
                        IsBusy = false;
                    }
                });
                
        }

        /// <summary>
        /// An async void event handler, so exceptions it does not catch are not returned to the
        /// caller.
        /// </summary>
        private async void ValueChanged(object sender, EventArgs eventArgs)
        {
            int tab = SegControl.SelectedSegment;

           
            switch (tab)
            {
                case 0:
                    StopLoandData = false;
                    // The province pins are drawn before the full load replaces AlberguesItems.
                    await loandAlberguesByProvinceUser();
                    // loanData is async void and not awaited, so the handler returns while pages
                    // are still loading and a later segment change can run alongside it.
                    loanData();

                    break;
                case 1:
                    // Only signals the running load to stop; pins already on the map are left in
                    // place.
                    StopLoandData = true;
                    break;
            }
        }

        /// <summary>
        /// Unlike loandAllPins, this returns a Task and does not clear existing pins.
        /// </summary>
        async Task loandAllPinsIos()
        {
            // regalose por que estaba sacando error el for de los albergues al hacer zoom 
            try
            {
                // A coordinate that fails to parse throws out of the loop, so pins added before it
                // stay and the remaining items are skipped without notice.
                foreach (var item in AlberguesItems)
                {
                    if (!string.IsNullOrEmpty(item.lat) && !string.IsNullOrEmpty(item.lng))
                    {
                        var CustomPinMapa = new CustomPinMap
                        {
                            Pin = new Pin
                            {
                                Position = new Position(Convert.ToDouble(item.lat, CultureInfo.InvariantCulture), Convert.ToDouble(item.lng, CultureInfo.InvariantCulture)),
                                Label = item.name,
                                Address = item.address1

                            },
                            Id = "lol",
                            Url = "www.google.com"
                        };
                        MyMap.Pins.Add(CustomPinMapa.Pin);
                    };
                }
            }
            catch (Exception err)
            {
            }
        }
        /// <summary>
        /// Marked async but awaits nothing, so it runs to completion synchronously. It clears the
        /// map and re-adds a pin for every item that has both coordinates; a parse failure stops
        /// the loop, keeping the pins added before it.
        /// </summary>
        public async void loandAllPins()
        {
            // regalose por que estaba sacando error el for de los albergues al hacer zoom 
            try
            {
                MyMap.Pins.Clear();
                foreach (var item in AlberguesItems)
                {
                    if (!string.IsNullOrEmpty(item.lat) && !string.IsNullOrEmpty(item.lng))
                    {
                        var CustomPinMapa = new CustomPinMap
                        {
                            Pin = new Pin
                            {
                                Position = new Position(Convert.ToDouble(item.lat, CultureInfo.InvariantCulture), Convert.ToDouble(item.lng, CultureInfo.InvariantCulture)),
                                Label = item.name,
                                Address = item.address1

                            },
                            Id = "lol",
                            Url = "www.google.com"
                        };
                        MyMap.Pins.Add(CustomPinMapa.Pin);
                    };
                }
            }
            catch (Exception err)
            {
            }
        }

        /// <summary>
        /// Has no try/catch, so a bad coordinate throws back to loandAlberguesByProvinceUser, whose
        /// catch discards it.
        /// </summary>
        public void loandAllPinsByProvince()
        {
            MyMap.Pins.Clear();
            double zoomlevel = 13;
            double latlongdegrees = 360 / (Math.Pow(2, zoomlevel));
            // The camera first moves to a fixed starting position, which the loop below replaces
            // with the first valid shelter.
            MyMap.MoveToRegion(new MapSpan(new Position(18.50012,-69.98857), latlongdegrees, latlongdegrees));
            
            // A default Position has latitude 0, so the first item with coordinates moves the
            // camera; afterwards lastPositon holds that item's nonzero latitude and later items
            // only add pins. For items at latitudes 18.4 and 19.4, only the first one moves the
            // camera.
            Position lastPositon = new Position();
            foreach (var item in AlberguesItems)
            {
                if (!string.IsNullOrEmpty(item.lat) && !string.IsNullOrEmpty(item.lng))
                {
                    var CustomPinMapa = new CustomPinMap
                    {
                        Pin = new Pin
                        {
                            Position = new Position(Convert.ToDouble(item.lat, CultureInfo.InvariantCulture), Convert.ToDouble(item.lng, CultureInfo.InvariantCulture)),
                            Label = item.name,
                            Address = item.address1

                        },
                        Id = "lol",
                        Url = "www.google.com"
                    };
                    //Validando ultima posicion interar para evitar lael ajuste del camara junto con el pin

                    if (Math.Abs(lastPositon.Latitude) <= TOLERANCE)
                    {
                        // Each Position takes lat as its first argument and lng as its second.
                        lastPositon = new Position(Convert.ToDouble(item.lat, CultureInfo.InvariantCulture), Convert.ToDouble(item.lng, CultureInfo.InvariantCulture));
                        MyMap.MoveToRegion(new MapSpan(lastPositon, latlongdegrees, latlongdegrees));
                    }

                    MyMap.Pins.Add(CustomPinMapa.Pin);
                };
            }
        }

        /// <summary>
        /// Async void and called without await; any failure in the chain, including a missing Link
        /// header or a bad page number, ends in the single catch at the bottom.
        /// </summary>
        public async void loanData()
        {
             AlberguesItems = new ObservableCollection<AlberguesModel>();
             try
                {
                   
                    // The unpaged URL is treated as page 1, which is why both paging loops start
                    // at 2.
                    var albergues = await miratixApiClient.GetSafe_locations(AppCommonData.UrlMiratixApi + "/safe_locations");
                    var content = await albergues.Content.ReadAsStringAsync();

                    // If the body deserializes to null, the foreach throws and the user sees the
                    // error message.
                    var responseItems = JsonConvert.DeserializeObject<List<AlberguesModel>>(content);

                    foreach (var item in responseItems)
                    {
                        AlberguesItems.Add(item);
                    }

                    // ElementAt(0) throws if the header has no values, and GetValues throws if
                    // there is no Link header. Either case ends the whole load in the catch below,
                    // keeping only page 1, drawing no pins and telling the user.
                    string links = albergues.Headers.GetValues("Link").ElementAt(0); ;
                    char[] delimiterChars = { ',' };

                    // Removing '<' leaves each link ending in its '>', which the Split('>') below
                    // uses to cut off the page number.
                    string[] separarLink = links.Replace("<", "").Split(delimiterChars);

                    foreach (var item in separarLink)
                    {
                        if (item.Contains("rel=\"last\""))
                        {
                            // The page number follows "page=" in the "last" link, up to its
                            // closing '>'.
                            string final = item.Substring(item.IndexOf("page=") + 5).Split('>')[0];

                            // A page number that is not an integer makes Convert.ToInt32 throw; if
                            // more than one part matched, the last one wins.
                            numberPge = Convert.ToInt32(final.Replace(">", string.Empty));
                        }
                    }

                    //Validar si es iOS para optimizar la cargade la data ya que los pines y la lista de albergues literavan para donde que cortaba la carga de datos
                if (Device.RuntimePlatform == Device.iOS)
                    {

                        // The loop starts at 2 because page 1 was already added above, and it
                        // ends at numberPge. With numberPge = 5, pages 2 to 5 are fetched.
                        for (int i = 2; i <= numberPge; i++)
                        {
                            // The page index is appended straight to the query string, for example
                            // "/safe_locations?page=3" when i is 3.
                            var _albergues = await miratixApiClient.GetSafe_locations(String.Concat(AppCommonData.UrlMiratixApi, "/safe_locations?page=", i));
                            var _content = await _albergues.Content.ReadAsStringAsync();
                            var _responseItems = JsonConvert.DeserializeObject<List<AlberguesModel>>(_content);

                            foreach (var item in _responseItems)
                            {
                                AlberguesItems.Add(item);
                            }

                            // This redraws every item collected so far.
                            loandAllPins();
                            // The check comes after the page is added and the pins are drawn.
                            // Switching to the list therefore stops the loop only at the next page
                            // boundary; the other branch checks StopLoandData after its delay,
                            // before it draws.
                            if (StopLoandData)
                                break;

                        }
                    }
                    else
                    {
                        for (int i = 2; i <= numberPge; i++)
                        {

                            var _albergues = await miratixApiClient.GetSafe_locations(String.Concat(AppCommonData.UrlMiratixApi, "/safe_locations?page=", i));
                            var _content = await _albergues.Content.ReadAsStringAsync();
                            var _responseItems = JsonConvert.DeserializeObject<List<AlberguesModel>>(_content);
                            
                            foreach (var item in _responseItems)
                            {
                                AlberguesItems.Add(item);
                            }
                            
                            // Each page is followed by a two-second pause; switching to segment 1
                            // during it stops the loop before that page's pins are drawn.
                            await Task.Delay(2000);
                            if (StopLoandData)
                                break;
                            loandAllPins();
                        }
                    }
                    

                }
                catch (Exception err)
                {
                    // Items from pages that finished before the failure stay in AlberguesItems,
                    // along with any pins already drawn from them.
                    await dialogService.ShowMessage("Mensaje", "Inconveniente al cargar la informacion intentelo de nuevo.");
                }
        }

        /// <summary>
        /// Returns a Task so ValueChanged can await it and the province pins are drawn before the
        /// full load begins.
        /// </summary>
        public async Task loandAlberguesByProvinceUser()
        {
            AlberguesItems = new ObservableCollection<AlberguesModel>();
            if (Device.RuntimePlatform == Device.iOS) {
                this.AlberguesItems.Clear();
            }
            try
            {
                // Filters shelters by the user's province id through the q[province_id_eq] query
                // parameter.
                var albergues = await miratixApiClient.GetSafe_locations(string.Concat(AppCommonData.UrlMiratixApi, "/safe_locations?q[province_id_eq]=", AppCommonData.id_province_user));
                var content = await albergues.Content.ReadAsStringAsync();

                var responseItems = JsonConvert.DeserializeObject<List<AlberguesModel>>(content);

                foreach (var item in responseItems)
                {
                    AlberguesItems.Add(item);
                }
                // Draws only the province results, clearing any pins left from an earlier load.
                loandAllPinsByProvince();
            }

            catch (Exception err)
            {
            }
        }

        
    }
}
