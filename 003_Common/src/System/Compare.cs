using System;

namespace Common.SystemServices
{
    /// <summary>
    /// Compare data types.
    /// </summary>
    public static class Compare
    {
        /// <summary>
        /// Return max value.
        /// </summary>
        /// <returns>
        /// Max value.
        /// </returns>
        public static T Max<T>(T first, T second)
            where T : IComparable<T>
        {
            // On a tie returns second.
            return first.CompareTo(second) > 0 ? first : second;
        }

        /// <summary>
        /// Return min value.
        /// </summary>
        /// <returns>
        /// Min value.
        /// </returns>
        public static T Min<T>(T first, T second)
            where T : IComparable<T>
        {
            // On a tie returns second, matching Max, so both return the same object when the
            // values compare equal.
            return first.CompareTo(second) >= 0 ? second : first;
        }
    }
}
