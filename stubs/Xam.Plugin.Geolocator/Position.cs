// Stand-in for Xam.Plugin.Geolocator: a location fix.
namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
