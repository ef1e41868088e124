// Stand-in for FFImageLoading.Forms: an image view that downloads its URI source itself and reports when it cannot.
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        static readonly HttpClient client = new HttpClient();

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(ImageSource), typeof(CachedImage), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).Load(newValue as UriImageSource));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Raised when a URI source cannot be downloaded.
        /// </summary>
        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        /// <summary>
        /// Fetches only to check the status and drops the body: unlike FFImageLoading, nothing is
        /// cached or displayed, and sources that are not URIs are never loaded.
        /// </summary>
        async void Load(UriImageSource source)
        {
            if (source == null || source.Uri == null)
                return;
            try
            {
                using (var response = await client.GetAsync(source.Uri))
                {
                    if (response.IsSuccessStatusCode)
                        return;
                    throw new HttpRequestException("La imagen no se pudo cargar: " + (int)response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs(ex));
            }
        }
    }
}
