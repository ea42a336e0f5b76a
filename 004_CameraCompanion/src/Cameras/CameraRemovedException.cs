using System;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// Thrown when a camera is removed from the site while work on it is still running.
    /// </summary>
    public class CameraRemovedException : Exception
    {
        public CameraRemovedException()
            : this("The camera was removed.", null)
        {
        }

        public CameraRemovedException(string message, Exception innerException)
            : base(message ?? "The camera was removed.", innerException)
        {
        }
    }
}
