namespace CameraCompanion.Common.UI.Converters.ToBoolean
{
    using System;
    using System.Windows;

    /// <summary>
    /// Converts a <see cref="Boolean"/> value to a <see cref="Visibility"/> value.
    /// </summary>
    public class BoolToVisibilityConverter : BoolToValueConverter<Visibility>
    {
    }
}
