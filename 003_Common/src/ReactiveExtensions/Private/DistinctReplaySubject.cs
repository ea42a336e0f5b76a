/*
 * A subject that keeps the latest value per key and replays those values to each new subscriber.
 * After the replay, it forwards live notifications from an inner Subject.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace Common.ReactiveExtensions.Private
{
  internal sealed class DistinctReplaySubject<TSource, TKey> : IDistinctReplaySubject<TSource>
  {
    private readonly Subject<TSource> innerSubject = new Subject<TSource>();
    private readonly IDictionary<TKey, TSource> values = new ConcurrentDictionary<TKey, TSource>();
    private readonly Func<TSource, TKey> keySelector;

    public DistinctReplaySubject(Func<TSource, TKey> keySelector)
    {
      this.keySelector = keySelector;
    }

    public void OnNext(TSource value)
    {
      TKey key = keySelector(value);
      // Overwrites any earlier value with the same key: pushing A:1 then A:2 leaves only A:2 to
      // replay.
      values[key] = value;
      innerSubject.OnNext(value);
    }

    public void OnError(Exception error)
    {
      innerSubject.OnError(error);
    }

    public void OnCompleted()
    {
      // Completion clears the cache, so later subscribers get no replay.
      values.Clear();
      innerSubject.OnCompleted();
    }

    public IDisposable Subscribe(IObserver<TSource> observer)
    {
      Replay(observer);
      return innerSubject.Subscribe(observer);
    }

    public void Dispose()
    {
      values.Clear();
      innerSubject.Dispose();
    }

    private void Replay(IObserver<TSource> observer)
    {
      foreach (TSource value in values.Values)
      {
        observer.OnNext(value);
      }
    }
  }
}
