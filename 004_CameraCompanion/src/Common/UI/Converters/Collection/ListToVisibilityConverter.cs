namespace CameraCompanion.Common.UI.Converters.Collection
{
    using System.Collections.ObjectModel;
    using System.Windows;

    /// <summary>
    /// A converter that converts any object to a <see cref="Visibility"/> value. 
    /// Depending on whether the input value exists in the property <see cref="ListToValueConverterBase.Values" /> or not, a visible value or hidden value is returned.
    /// </summary>
    public class ListToVisibilityConverter : ListToValueConverterBase
    {
        /// <inheritdoc />
        protected override object GetMatchValue()
        {
            // This is the inverse of ListToHiddenVisibilityConverter: a listed value shows the
            // element.
            return Visibility.Visible;
        }

        /// <inheritdoc />
        protected override object GetNoMatchValue()
        {
            // Hidden rather than Collapsed, so the element still reserves its layout space.
            return Visibility.Hidden;
        }
    }
}
