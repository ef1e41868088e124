// Stand-in for Xam.Plugin.Media: the photo gallery, which hands back the photo file the host was given.
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        /// <summary>
        /// The photo the user would pick; null means the user cancels the picker.
        /// </summary>
        public string PhotoPath { get; set; }

        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> PickPhotoAsync()
        {
            return Task.FromResult(PhotoPath == null ? null : new MediaFile(PhotoPath));
        }
    }
}
