namespace CameraCompanion.LiveView.Joystick.Private
{
    /// <summary>
    /// Contains the pan, tilt and zoom speed.
    /// </summary>
    internal class CameraMovement
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="CameraMovement"/> class.
        /// </summary>
        /// <param name="panSpeed"> The pan movement speed.</param>
        /// <param name="tiltSpeed"> The tilt movement speed.</param>
        /// <param name="zoomSpeed"> The zoom movement speed.</param>
        public CameraMovement(int panSpeed, int tiltSpeed, int zoomSpeed)
        {
            // Speeds are stored unchanged; a movement of (0, 0, 0) means stop and is sent when
            // sending ends.
            PanSpeed = panSpeed;
            TiltSpeed = tiltSpeed;
            ZoomSpeed = zoomSpeed;            
        }

        /// <summary>
        /// Gets the pan speed.
        /// </summary>
        public int PanSpeed { get; private set; }

        /// <summary>
        /// Gets the tilt speed.
        /// </summary>
        public int TiltSpeed { get; private set; }

        /// <summary>
        /// Gets the zoom speed.
        /// </summary>
        public int ZoomSpeed { get; private set; }
    }
}
