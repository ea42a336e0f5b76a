// Stand-in for the maker's Axis.Core optional-argument helper: a value given to a With(...) copy method, or none.
namespace Axis.Core
{
    public struct With<T>
    {
        private readonly T value;
        private readonly bool hasValue;

        public With(T value)
        {
            this.value = value;
            hasValue = true;
        }

        public bool HasValue => hasValue;

        public static implicit operator With<T>(T value) => new With<T>(value);

        /// <summary>The given value, or <paramref name="fallback"/> when none was given.</summary>
        public T Or(T fallback) => hasValue ? value : fallback;
    }
}
