// Stand-in for Akavache: the observable result of a cache call, awaitable without System.Reactive.Linq in scope.
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Akavache
{
    public sealed class CacheResult<T> : IObservable<T>
    {
        readonly IObservable<T> source;

        internal CacheResult(IObservable<T> source)
        {
            this.source = source;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return source.Subscribe(observer);
        }

        public AsyncSubject<T> GetAwaiter()
        {
            return source.GetAwaiter();
        }
    }
}
