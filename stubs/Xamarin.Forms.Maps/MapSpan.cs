// Stand-in for Xamarin.Forms.Maps: the region a map shows, a centre and its size in degrees.
namespace Xamarin.Forms.Maps
{
    public class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }
    }
}
