/*
 * Small string and sequence helpers: an enum parse with a fallback value, a negated null-or-empty
 * test, a lazy projection, and a lazy two-way merge of two sequences using a comparison delegate.
 */
namespace torneTec.BusNavigator.Monitoring.DataService
{
    using System;
    using System.Collections.Generic;

    public static class Extensions
    {
        /// <summary>
        /// When s is null, TryParse is skipped and def is returned unchanged.
        /// </summary>
        public static T ParseEnum<T>(this string s, T def = default(T)) where T : struct
        {
            T result = def;

            if (s != null)
            {
                System.Enum.TryParse(s, out result);
            }

            return result;
        }
        public static bool IsNotNullOrEmpty(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// This is an iterator, so converterFunc runs only during enumeration and runs again each
        /// time the result is enumerated.
        /// </summary>
        public static IEnumerable<B> ConvertAny<A, B>(this IEnumerable<A> source, Func<A, B> converterFunc)
        {
            foreach (A item in source)
            {
                yield return converterFunc(item);
            }
        }

        /// <summary>
        /// The output is ordered only if both inputs are already ordered by comparer. On ties (cmp
        /// == 0) the element from B is emitted first. Example: A = [1,3] and B = [2,3] yields 1, 2,
        /// then 3 from B, then 3 from A.
        /// </summary>
        public static IEnumerable<T> Merge<T>(this IEnumerable<T> sourceA, IEnumerable<T> sourceB, Func<T, T, int> comparer)
        {
            IEnumerator<T> iterA = sourceA.GetEnumerator();
            IEnumerator<T> iterB = sourceB.GetEnumerator();

            // Both enumerators are disposed when enumeration completes, or when the consumer
            // disposes the result early.
            using (iterA)
            using (iterB)
            {
                bool hasA = iterA.MoveNext();
                bool hasB = iterB.MoveNext();
                // Current is read only where MoveNext found an element; an empty array's
                // enumerator throws on Current.
                T a = hasA ? iterA.Current : default(T);
                T b = hasB ? iterB.Current : default(T);

                while (hasA && hasB)
                {
                    int cmp = comparer(a, b);
                    if (cmp < 0)
                    {
                        yield return a;
                        if (hasA = iterA.MoveNext())
                        {
                            a = iterA.Current;
                        }
                    }
                    else
                    {
                        yield return b;
                        if (hasB = iterB.MoveNext())
                        {
                            b = iterB.Current;
                        }
                    }
                }

                // Once one side is exhausted, the rest of the other side is emitted without
                // further comparisons.
                while (hasA)
                {
                    yield return a;
                    if (hasA = iterA.MoveNext())
                    {
                        a = iterA.Current;
                    }
                }

                while (hasB)
                {
                    yield return b;
                    if (hasB = iterB.MoveNext())
                    {
                        b = iterB.Current;
                    }
                }
            }
        }
    }
}
