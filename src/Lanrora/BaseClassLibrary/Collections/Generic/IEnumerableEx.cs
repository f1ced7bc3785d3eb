using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrora.BaseClassLibrary.Collections.Generic
{
    public static class IEnumerableEx
    {
        private class ComparerObject<T> : IEqualityComparer<T>
        {
            Func<T, T, bool> comparer;

            public ComparerObject(Func<T, T, bool> comparer)
            {
                this.comparer = comparer;
            }

            // Returns true if the objects are equal, false otherwise.
            public bool Equals(T x, T y)
            {
                return comparer(x, y);
            }

            // Returns one hash code for every object, as the comparer alone tells which are equal.
            public int GetHashCode(T obj)
            {
                return 0;
            }
        }

        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> sequence, Func<T, T, bool> comparer)
        {
            return sequence.Distinct(new ComparerObject<T>(comparer));
        }

        public static IEnumerable<T> Prepend<T>(this IEnumerable<T> sequence, T value)
        {
            yield return value;
            foreach (T t in sequence) yield return t;
        }

        public static IEnumerable<T> Concat<T>(this IEnumerable<T> sequence, T value)
        {
            foreach (T t in sequence) yield return t;
            yield return value;
        }

        public static IEnumerable<T> Except<T>(this IEnumerable<T> sequence, T value)
        {
            return sequence.Where(x => !object.Equals(x, value));
        }

        public static IEnumerable<T> ExceptWhere<T>(this IEnumerable<T> sequence, Func<T, bool> predicate)
        {
            return sequence.Where(x => !predicate(x));
        }

        /// <summary>
        /// Creates an IEnumerable<T> copy of the given (group) sequence.
        /// Use this method to shield access of a GroupBy<T> result object to group(s) which
        /// thru its IGrouping<TKey, TValue> interface, allows direct adding to the underlying collection
        /// of the group without using the containing the GroupBy<T> object which isn't detectable
        /// while enumerating the group itself.
        /// </summary>
        /// <typeparam name="T">Element type</typeparam>
        /// <param name="source">Source sequence</param>
        /// <returns>Copied IEnumerable<T> sequence with the same element</returns>
        public static IEnumerable<T> CopyShallow<T>(this IEnumerable<T> source)
        {
            return source.ToArray();
        }

        // Returns true if one of the item in target already exist in source sequence.
        public static bool ContainsAny<T>(this IEnumerable<T> source, IEnumerable<T> targets)
        {
            return targets.Any(x => source.Contains(x));
        }

        public static bool ContainsAny<T>(this IEnumerable<T> source, IEnumerable<T> targets, IEqualityComparer<T> comparer)
        {
            return targets.Any(x => source.Contains(x, comparer));
        }

        public static string StringJoin(this IEnumerable<string> source, string separator)
        {
            return String.Join(separator, source.ToArray());
        }
    }
}
