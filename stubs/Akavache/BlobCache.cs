// Stand-in for Akavache: the app's two caches and the name of the folder they are kept in.
namespace Akavache
{
    public static class BlobCache
    {
        /// <summary>
        /// Name of the folder under the user's local data folder that holds the cache files.
        /// </summary>
        public static string ApplicationName { get; set; } = "Akavache";

        public static IBlobCache LocalMachine { get; } = new JsonFileBlobCache("LocalMachine");

        public static IBlobCache Secure { get; } = new JsonFileBlobCache("Secure");
    }
}
