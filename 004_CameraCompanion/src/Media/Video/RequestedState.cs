namespace CameraCompanion.Media.Video
{
    /// <summary>
    /// Defines various states that the video can have.
    /// </summary>
    public enum RequestedState
    {
        /// <summary>
        /// Doesn't change the current state.
        /// </summary>
        NoChange,

        /// <summary>
        /// Stop a video stream.
        /// </summary>
        Stop,

        /// <summary>
        /// Pause a video stream.
        /// </summary>
        Pause,

        /// <summary>
        /// Play a video stream. 
        /// </summary>
        Play
    }
}
