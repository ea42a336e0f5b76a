namespace CameraCompanion.Common.UI.Converters.Collection
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// A converter that converts any object to a <see cref="object"/> result value. 
    /// Depending on whether the input value exists in the property <see cref="Values" /> or not, a match value or not, respectively, is returned.
    /// </summary>
    public abstract class ListToValueConverterBase : OneWayValueConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values is initialized and read-only, so this branch only guards against a derived
            // class shadowing it; DoNothing leaves the target unchanged.
            if (this.Values == null)
            {
                return Binding.DoNothing;
            }

            // Each element's own Equals is called, so a null entry in Values would throw here; a
            // null input simply matches nothing.
            if (this.Values.Contains(vv => vv.Equals(value)) == false)
            {
                return this.GetNoMatchValue();
            }

            return this.GetMatchValue();
        }

        /// <summary>
        /// Override to get the object to be returned if a match occurs.
        /// </summary>
        /// <returns>Object to be returned if a match occurs.</returns>
        protected abstract object GetMatchValue();

        /// <summary>
        /// Override to get the object to be returned if no match occurs.
        /// </summary>
        /// <returns>Object to be returned if no match occurs.</returns>
        protected abstract object GetNoMatchValue();

        /// <summary>
        /// Gets a collection of objects that defines whether a match occurs or not.
        /// </summary>
        public Collection<object> Values { get; } = new Collection<object>();
    }
}
