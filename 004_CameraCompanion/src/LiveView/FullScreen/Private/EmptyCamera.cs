using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// Stands for "no camera" in a full-screen cell: no id, no name, no credentials.
    /// </summary>
    internal class EmptyCamera : Camera
    {
        public EmptyCamera()
            : base(CameraId.None, string.Empty, string.Empty, null, 0)
        {
        }
    }
}
