/*
 * Wraps a time format and renders it as display text through a localized resource template.
 */
using System.Globalization;
using CameraCompanion.Properties;
using Axis.Core.Contracts;

namespace CameraCompanion.Media.VideoOverlay.Private
{
    internal class OverlayTimeFormat
    {
        public OverlayTimeFormat(string timeFormat)
        {
            // The contract check runs before assignment, so TimeFormat is only set once the check
            // passes.
            timeFormat.RequiresNotNullOrWhiteSpace(nameof(timeFormat));
            TimeFormat = timeFormat;
        }

        /// <summary>
        /// Recomputed with the current culture on every read, so ToString follows culture changes.
        /// </summary>
        public string TimeFormatText => string.Format(CultureInfo.CurrentCulture, Resources.OverlayTimeFormat, TimeFormat);
        public string TimeFormat { get; private set; }

        public override string ToString()
        {
            return TimeFormatText;
        }
    }
}
