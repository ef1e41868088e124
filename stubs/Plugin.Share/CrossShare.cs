// Stand-in for Plugin.Share: the share sheet, which hands each shared message to the host.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static ShareImplementation Current { get; } = new ShareImplementation();
    }

    public class ShareImplementation
    {
        /// <summary>
        /// Raised with each message the app shares (the host prints it).
        /// </summary>
        public event Action<ShareMessage, ShareOptions> Shared;

        public Task<bool> Share(ShareMessage message, ShareOptions options)
        {
            Shared?.Invoke(message, options);
            return Task.FromResult(true);
        }
    }
}
