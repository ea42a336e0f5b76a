using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Common.UI.Converters.Collection
{
    /// <summary>
    /// Emits one of two values, depending on whether the bound value is equal to an entry in
    /// Values.
    /// </summary>
    public abstract class ListToConverterBase : OneWayValueConverter
    {
        /// <summary>Creates the converter.</summary>
        protected ListToConverterBase()
        {
        }

        /// <summary>The collection of values to match.
        /// <p>If the specified value is found in this collection, the value of <see cref="GetMatchValue"/> is returned.
        /// <i>Not</i> found results in the value of <see cref="GetNoMatchValue"/>.</p>
        /// </summary>
        public Collection<object> Values { get; } = new Collection<object>();

        /// <summary>Converts a given value using the <see cref="Values"/> collection.
        /// See <see cref="Values"/> for definitions.</summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The type of the target of the binding.</param>
        /// <param name="parameter">An optional parameter to the converter.</param>
        /// <param name="culture">The culture to use when converting.</param>
        /// <returns>
        /// Returns <see cref="System.Windows.Data.Binding.DoNothing"/> if <see cref="Values"/> is null, otherwise
        /// returns the value of <see cref="GetMatchValue"/> or <see cref="GetNoMatchValue"/>.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values is initialised and has no setter, so this branch is only a guard.
            if (Values == null)
            {
                return Binding.DoNothing;
            }

            // Equals is called on the entry rather than on the bound value, so a null bound value
            // is matched without throwing. A null entry would throw instead.
            if (!Values.Any(vv => vv.Equals(value)))
            {
                return GetNoMatchValue();
            }
            
            return GetMatchValue();
        }

        /// <summary>The value to be emitted when a value <i>is</i> found in the collection.</summary>
        protected abstract object GetMatchValue();

        /// <summary>The value to be emitted when a value is <i>not</i> found</summary>
        protected abstract object GetNoMatchValue();
    }
}
