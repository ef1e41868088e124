// Stand-in for Xamarin.Forms.Maps: how the map is drawn.
namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }
}
