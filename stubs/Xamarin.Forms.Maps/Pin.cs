// Stand-in for Xamarin.Forms.Maps: a marker on the map.
namespace Xamarin.Forms.Maps
{
    public class Pin
    {
        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }
    }
}
