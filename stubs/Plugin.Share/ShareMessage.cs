// Stand-in for Plugin.Share: what is shared and how the share sheet is titled.
namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string Url { get; set; }
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
    }
}
