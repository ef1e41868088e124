// Stand-in for Xamarin.Forms.Maps: the map view, holding its pins and the region it was last moved to.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public MapType MapType { get; set; }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        /// <summary>
        /// The region of the last MoveToRegion call; null until the map is first moved.
        /// </summary>
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
