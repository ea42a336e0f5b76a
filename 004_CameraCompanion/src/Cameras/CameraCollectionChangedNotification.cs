namespace CameraCompanion.Cameras
{
    using System.Collections.Generic;

    using Axis.Core.Contracts;

    /// <summary>
    /// Reports which cameras an add, remove or similar change applied to; the camera sequence is
    /// required but may be empty.
    /// </summary>
    public class CameraCollectionChangedNotification
    {
        public CameraCollectionChangedNotification(CameraCollectionChangedAction action, IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));
            this.Action = action;
            this.Cameras = cameras;
        }

        public CameraCollectionChangedAction Action { get; }

        public IEnumerable<Camera> Cameras { get; }
    }
}
