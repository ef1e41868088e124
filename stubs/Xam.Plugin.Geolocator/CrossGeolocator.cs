// Stand-in for Xam.Plugin.Geolocator: the device location, which the host sets.
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        /// <summary>
        /// The device's position; null means no fix, so GetPositionAsync returns null.
        /// </summary>
        public Position Position { get; set; }

        /// <summary>
        /// Accuracy in meters the app asks for.
        /// </summary>
        public double DesiredAccuracy { get; set; }

        public Task<Position> GetPositionAsync(int timeoutMilliseconds)
        {
            return Task.FromResult(Position);
        }
    }
}
