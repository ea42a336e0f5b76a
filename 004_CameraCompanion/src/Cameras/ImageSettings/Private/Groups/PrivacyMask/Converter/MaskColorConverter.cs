/*
 * Converts a privacy mask color name to a brush for one-way binding. Non-string input returns
 * Binding.DoNothing, so the target keeps its value. The names blurred and grey map to BlurredBrush
 * and Gray. Any other text goes through BrushConverter, and a parse failure logs a warning and
 * yields DefaultBrush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using CameraCompanion.Common.UI.Converters;
using Axis.Core.Logging;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.Converter
{
    internal class MaskColorConverter : OneWayValueConverter
    {
        private readonly BrushConverter brushConverter = new BrushConverter();
        private const string BlurredColorName = "blurred";
        private const string GrayColorName = "grey";

        /// <summary>
        /// Both brushes have public setters; they start as transparent and black.
        /// </summary>
        public SolidColorBrush BlurredBrush { get; set; } = Brushes.Transparent;
        public SolidColorBrush DefaultBrush { get; set; } = Brushes.Black;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string colorString))
            {
                return Binding.DoNothing;
            }

            // Both name checks are ordinal and case-sensitive, so Blurred or Grey with a capital
            // letter fall through to BrushConverter.
            if (colorString.Equals(BlurredColorName)) return BlurredBrush;
            if (colorString.Equals(GrayColorName)) return Brushes.Gray;

            try
            {
                var color = brushConverter.ConvertFromString(colorString);
                if (color == null)
                {
                    return Binding.DoNothing;
                }

                return (SolidColorBrush)color;
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Unable to convert image setting color value {colorString} to brush.");
                return DefaultBrush;
            }
        }
    }
}
