// Stand-in for Akavache: reading and writing objects (as JSON) in a cache.
using System;
using System.Reactive;

namespace Akavache
{
    public static class JsonSerializationMixin
    {
        /// <summary>
        /// Fails with KeyNotFoundException when the key is missing or expired.
        /// </summary>
        public static CacheResult<T> GetObject<T>(this IBlobCache blobCache, string key)
        {
            return ((JsonFileBlobCache)blobCache).Get<T>(key);
        }

        public static CacheResult<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            return ((JsonFileBlobCache)blobCache).Insert(key, value, absoluteExpiration);
        }
    }
}
