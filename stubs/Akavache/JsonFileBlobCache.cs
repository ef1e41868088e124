// Stand-in for Akavache: one cache kept as a JSON file in <local data folder>/<BlobCache.ApplicationName>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Akavache
{
    /// <summary>
    /// Each cache lives in one plain JSON file that is rewritten whole on every insert and vacuum.
    /// Akavache keeps its caches in SQLite databases and encrypts the Secure one, which this stub
    /// does not do.
    /// </summary>
    class JsonFileBlobCache : IBlobCache
    {
        class Entry
        {
            public JToken Value;
            public DateTimeOffset? Expires;

            public bool IsExpired()
            {
                return Expires.HasValue && Expires.Value <= DateTimeOffset.Now;
            }
        }

        // Strings that look like dates are kept as written, not turned into dates.
        static readonly JsonSerializerSettings readSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        readonly string name;
        readonly object gate = new object();
        string path;
        Dictionary<string, Entry> entries;

        public JsonFileBlobCache(string name)
        {
            this.name = name;
        }

        public CacheResult<IEnumerable<string>> GetAllKeys()
        {
            lock (gate)
            {
                IEnumerable<string> keys = Entries().Where(e => !e.Value.IsExpired()).Select(e => e.Key).ToList();
                return new CacheResult<IEnumerable<string>>(Observable.Return(keys));
            }
        }

        public CacheResult<Unit> Vacuum()
        {
            lock (gate)
            {
                var entries = Entries();
                foreach (var key in entries.Where(e => e.Value.IsExpired()).Select(e => e.Key).ToList())
                {
                    entries.Remove(key);
                }
                Save();
                return new CacheResult<Unit>(Observable.Return(Unit.Default));
            }
        }

        internal CacheResult<T> Get<T>(string key)
        {
            lock (gate)
            {
                Entry entry;
                if (!Entries().TryGetValue(key, out entry) || entry.IsExpired())
                {
                    return new CacheResult<T>(Observable.Throw<T>(new KeyNotFoundException("The given key '" + key + "' was not present in the cache.")));
                }
                return new CacheResult<T>(Observable.Return(entry.Value.ToObject<T>()));
            }
        }

        internal CacheResult<Unit> Insert<T>(string key, T value, DateTimeOffset? absoluteExpiration)
        {
            lock (gate)
            {
                Entries()[key] = new Entry
                {
                    Value = value == null ? JValue.CreateNull() : JToken.FromObject(value),
                    Expires = absoluteExpiration
                };
                Save();
                return new CacheResult<Unit>(Observable.Return(Unit.Default));
            }
        }

        /// <summary>
        /// The entries of the file for the current folder, read again when the folder changes
        /// (a new ApplicationName or local data folder).
        /// </summary>
        Dictionary<string, Entry> Entries()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), BlobCache.ApplicationName);
            var file = Path.Combine(folder, name + ".json");
            if (file != path)
            {
                path = file;
                entries = File.Exists(file)
                    ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(file), readSettings) ?? new Dictionary<string, Entry>()
                    : new Dictionary<string, Entry>();
            }
            return entries;
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(entries, Formatting.Indented));
        }
    }
}
