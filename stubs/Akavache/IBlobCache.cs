// Stand-in for Akavache: the cache calls the app makes besides reading and writing objects.
using System.Collections.Generic;
using System.Reactive;

namespace Akavache
{
    public interface IBlobCache
    {
        /// <summary>
        /// Keys of the entries that have not expired.
        /// </summary>
        CacheResult<IEnumerable<string>> GetAllKeys();

        /// <summary>
        /// Drops the expired entries.
        /// </summary>
        CacheResult<Unit> Vacuum();
    }
}
