using Xamarin.Forms.Maps;

namespace ZenlaDor.CustonControls
{
    /// <summary>
    /// A map pin with the id and address the shelter map gives it.
    /// </summary>
    public class CustomPinMap
    {
        public Pin Pin { get; set; }

        public string Id { get; set; }

        public string Url { get; set; }
    }
}
