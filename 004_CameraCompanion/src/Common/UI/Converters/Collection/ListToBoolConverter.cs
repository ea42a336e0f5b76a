namespace CameraCompanion.Common.UI.Converters.Collection
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// A converter that converts any object to a Boolean value. 
    /// Depending on whether the input value exists in the property <see cref="ListToValueConverterBase.Values" /> or not, a match value or non-match value is returned.
    /// </summary>
    public class ListToBoolConverter : ListToValueConverterBase
    {
        /// <inheritdoc />
        protected override object GetMatchValue()
        {
            // Returned boxed, so the binding target must accept a Boolean.
            return true;
        }

        /// <inheritdoc />
        protected override object GetNoMatchValue()
        {
            // An input absent from Values, including an empty Values, gives false.
            return false;
        }
    }
}
