/*
 * Immutable flag-and-text pair in which a null flag becomes false and null text becomes an empty
 * string.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Overlay
{
    internal class EnabledAndName
    {
        public EnabledAndName(bool? isEnabled, string text)
        {
            IsEnabled = isEnabled ?? false;
            Text = text ?? string.Empty;
        }

        public bool IsEnabled { get; }
        public string Text { get; }
    }
}
