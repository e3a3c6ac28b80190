// Stand-in for RMUtility.Extensions.ExtensionMethods (outside library, not available here).
// Written from its callers in this repository.
using System;
using System.Collections.Generic;

namespace RMUtility.Extensions
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Limits the value to the range [min, max].
        /// </summary>
        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            if (value.CompareTo(max) > 0)
            {
                return max;
            }
            return value;
        }

        /// <summary>
        /// Copies length items from start into a new array.
        /// </summary>
        public static T[] SubArray<T>(this IList<T> source, int start, int length)
        {
            T[] result = new T[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = source[start + i];
            }
            return result;
        }
    }
}
