// Stand-in for Xam.Plugin.Media: a picked photo, read from its file.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
        }
    }
}
