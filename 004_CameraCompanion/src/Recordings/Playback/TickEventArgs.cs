namespace CameraCompanion.Recordings.Playback
{
    using System;

    /// <summary>
    /// A new playback position. IsContinuation is true when the clock moved on by itself while
    /// playing, false after a seek or a preview move.
    /// </summary>
    public class TickEventArgs : EventArgs
    {
        public TickEventArgs(DateTime position, bool isContinuation)
        {
            Position = position;
            IsContinuation = isContinuation;
        }

        public DateTime Position { get; }

        public bool IsContinuation { get; }
    }
}
