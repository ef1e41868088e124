// Stand-in for FFImageLoading.Forms: the arguments of CachedImage's events.
using System;

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception { get; }
        }
    }
}
