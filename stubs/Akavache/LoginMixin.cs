// Stand-in for Akavache: keeps the user's login in a cache under the key "login".
using System.Reactive;

namespace Akavache
{
    public static class LoginMixin
    {
        public static CacheResult<Unit> SaveLogin(this IBlobCache blobCache, string user, string password)
        {
            return blobCache.InsertObject("login", new { UserName = user, Password = password });
        }
    }
}
