namespace CameraCompanion.Common.UI.Converters.ToBoolean
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Converts a <see cref="Boolean"/> value to <see cref="TrueValue"/> or <see cref="FalseValue"/>;
    /// a value that is no bool counts as false.
    /// </summary>
    public class BoolToValueConverter<T> : OneWayValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? TrueValue : FalseValue;
        }
    }
}
