/*
 * Inserts an item into an ascending list by a key selector, appending when no existing key is
 * greater or equal.
 */
using System.Collections.Generic;

namespace System.Collections
{
  public static class ListExtensions
  {
    public static void AddSorted<TSource, TValue>(this IList<TSource> source, TSource item, Func<TSource, TValue> selector)
      where TValue : IComparable<TValue>
    {
      for (var i = 0; i < source.Count; i++)
      {
        // Equal keys insert before existing ones: keys [1,3,3] plus 3 lands at index 1.
        if (selector(source[i]).CompareTo(selector(item)) >= 0)
        {
          source.Insert(i, item);
          return;
        }
      }
      source.Add(item);
    }
  }
}
