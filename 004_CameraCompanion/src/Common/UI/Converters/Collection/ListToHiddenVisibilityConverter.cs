namespace CameraCompanion.Common.UI.Converters.Collection
{
    using System.Collections.ObjectModel;
    using System.Windows;

    /// <summary>
    /// A converter that converts any object to a <see cref="Visibility"/> value. 
    /// Depending on whether the input value exists in the property <see cref="ListToValueConverterBase.Values" /> or not, a hidden value or visible value is returned.
    /// </summary>
    public class ListToHiddenVisibilityConverter : ListToValueConverterBase
    {
        /// <inheritdoc />
        protected override object GetMatchValue()
        {
            // Hidden keeps the element's layout space, unlike Collapsed, so surrounding controls
            // do not shift.
            return Visibility.Hidden;
        }

        /// <inheritdoc />
        protected override object GetNoMatchValue()
        {
            // An empty Values list makes every input visible.
            return Visibility.Visible;
        }
    }
}
