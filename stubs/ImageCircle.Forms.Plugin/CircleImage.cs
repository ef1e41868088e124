// Stand-in for ImageCircle.Forms.Plugin: an image drawn in a circle (here a plain Image).
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
