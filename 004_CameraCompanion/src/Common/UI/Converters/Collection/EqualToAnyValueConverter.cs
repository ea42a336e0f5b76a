namespace CameraCompanion.Common.UI.Converters.Collection
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;

    /// <summary>
    /// A converter that converts an input value if any element in its <see cref="ExpectedValues"/>
    /// defined list is equal to the input value.
    /// </summary>
    public class EqualToAnyValueConverter : OneWayValueConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Elements are checked in insertion order and the first match wins; an empty list
            // always yields NotEqualValue.
            foreach (object expectedValue in this.ExpectedValues)
            {
                // Static object.Equals accepts null on either side, so a null input matches a null
                // entry.
                if (object.Equals(expectedValue, value))
                {
                    // Duplicates in ExpectedValues make no difference, since the loop returns on
                    // the first equal element.
                    return this.EqualValue;
                }
            }

            return this.NotEqualValue;
        }

        /// <summary>
        /// Gets a list of the expected input values.
        /// </summary>
        public Collection<object> ExpectedValues { get; } = new Collection<object>();

        /// <summary>
        /// Gets or sets the value that is returned if any of the <see cref="ExpectedValues"/> are equal to the converter value.
        /// </summary>
        public object EqualValue { get; set; }

        /// <summary>
        /// Gets or sets the value that is returned if none of the <see cref="ExpectedValues"/> are equal to the converter value.
        /// </summary>
        public object NotEqualValue { get; set; }
    }
}
