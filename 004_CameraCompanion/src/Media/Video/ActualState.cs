namespace CameraCompanion.Media.Video
{
    /// <summary>
    /// Defines the various internal states that the video control can be in.
    /// </summary>
    public enum ActualState
    {
        /// <summary>
        /// The video component is not initialized.
        /// This is the initial state.
        /// </summary>
        None = 0,
        
        /// <summary>
        /// The video component is currently connecting to the server.
        /// </summary>
        Connecting = 1,

        /// <summary>
        /// The connection is established, but not playable yet until more buffer has been filled.
        /// </summary>
        NotReady = 2,
        
        /// <summary>
        /// The video stream has not yet started or has been stopped.
        /// </summary>
        Stopped = 3,

        /// <summary>
        /// The video stream was playing, but the user has chosen to pause.
        /// </summary>
        Paused = 4,

        /// <summary>
        /// The video stream has been started and will show the video on the screen as it arrives.
        /// </summary>
        Playing = 5,
        
        /// <summary>
        /// Something went wrong while decoding the video. The control can't show the requested 
        /// video source.
        /// </summary>
        DecoderError = 6,
        
        /// <summary>
        /// The stream has failed while initializing the shader for rendering.
        /// This state can only be reached when hardware rendering is active.
        /// </summary>
        RenderingError = 7,

        /// <summary>
        /// A media element failure.
        /// </summary>
        MediaComponentError = 8,

        /// <summary>
        /// No audio device could be found.
        /// </summary>
        NoAudioHardware = 9,

        /// <summary>
        /// No contact with the device.
        /// </summary>
        ConnectionError = 10,

        /// <summary>
        /// No more video frames to decode.  
        /// This state can only be entered when playing recorded video. 
        /// </summary>
        MediaEnded = 11,

        /// <summary>
        /// Stopped due to no contact with the device.
        /// </summary>
        NoContact = 12
    }
}
