/*
 * Holds one set of overlay choices, stored exactly as given with no checks; the setters are
 * private, so values only change through the constructor.
 */
namespace CameraCompanion.Media.VideoOverlay.Private
{
    internal class OverlaySettings
    {
        public OverlaySettings(string overlayText, bool showDateTime, string dateFormat, string timeFormat, bool backgroundColorSupported)
        {
            OverlayText = overlayText;
            ShowDateTime = showDateTime;
            DateFormat = dateFormat;
            TimeFormat = timeFormat;
            BackgroundColorSupported = backgroundColorSupported;
        }

        /// <summary>
        /// Null, empty or whitespace-only text counts as no text, so "  " hides the text overlay
        /// while OverlayText still keeps the spaces.
        /// </summary>
        public bool ShowOverlayText => !string.IsNullOrWhiteSpace(OverlayText);

        public string OverlayText { get; private set; }
        public bool ShowDateTime { get; private set; }
        public string DateFormat { get; private set; }
        public string TimeFormat { get; private set; }
        public bool BackgroundColorSupported { get; private set; }
    }
}
