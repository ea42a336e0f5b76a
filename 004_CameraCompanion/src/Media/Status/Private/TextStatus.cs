namespace CameraCompanion.Media.Status.Private
{
    /// <summary>
    /// Overlay that shows a message in place of the video.
    /// </summary>
    internal class TextStatus : CameraStatusBase
    {
        public TextStatus(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
