using System;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    /// <summary>
    /// Raised with a message describing a parse failure.
    /// </summary>
    internal class ImageSettingsParseException : Exception
    {
        public ImageSettingsParseException(string message) : base(message)
        {
        }
    }
}
