/*
 * Builds a DistinctReplaySubject, letting the key type be inferred from the key selector.
 */
using System;
using Common.ReactiveExtensions.Private;

namespace Common.ReactiveExtensions
{
  public static class DistinctReplaySubjectFactory<TSource>
  {
    public static IDistinctReplaySubject<TSource> Create<TKey>(Func<TSource, TKey> keySelector)
    {
      return new DistinctReplaySubject<TSource, TKey>(keySelector);
    }
  }
}
