/*
 * Holds the map image bound to a page and fetches an animated radar GIF as raw bytes through the
 * API client. Setting SourceImageMap raises a change notification so the bound view refreshes its
 * image.
 */
using ZenlaDor.Services;
using System;
using System.IO;
using Xamarin.Forms;

namespace ZenlaDor.ViewModels
{
    public class MapTracyectoriaViewModel : BaseViewModel
    {
        MiratixApiClient miratixApiClient;
       


        #region constructor

        public MapTracyectoriaViewModel(Page page) : base(page)
        {
            miratixApiClient = new MiratixApiClient();

        }


        async void loandgif()
        {

           


            // The query string fixes the map center, radius, frame size, frame count and frame
            // delay, so changing the map means editing this request.
            byte[] streamerImageMap = await  miratixApiClient
                .GetWeatherLayer("http://api.wunderground.com/api/YOUR_API_KEY/animatedradar/image.gif?centerlat=18.4866667&centerlon=-69.8944999&newmaps=1&radius=200&width=300&height=500&rainsnow=1&smooth=1&timelabel=1&timelabel.y=10&num=5&delay=50");




            // The buffer is only as long as the returned image and is filled with zeros.
            var stream = new MemoryStream(new byte[streamerImageMap.Length]);

        }
        ImageSource sourceImageMap; 
        public ImageSource SourceImageMap
        {
            get
            {
                return sourceImageMap;
            }
            set
            {
                sourceImageMap = value;
                // The name passed here must match the property name, or the binding will not
                // refresh.
                RaisePropertyChanged("SourceImageMap");
            }
        }


        #endregion


    }
}
