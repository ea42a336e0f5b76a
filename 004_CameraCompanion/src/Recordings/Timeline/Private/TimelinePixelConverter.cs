using System;
using System.Globalization;
using CameraCompanion.Common.UI.Converters;

namespace CameraCompanion.Recordings.Timeline.Private
{
    /// <summary>
    /// Places an offset into the shown interval on the timeline image: the values are the offset,
    /// the interval's length (both TimeSpan) and the image width in pixels.
    /// </summary>
    internal class TimelinePixelConverter : OneWayMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values.Length == 3 && values[0] is TimeSpan offset && values[1] is TimeSpan length && values[2] is double width && length > TimeSpan.Zero
                ? offset.Ticks / (double)length.Ticks * width
                : 0.0;
    }
}
