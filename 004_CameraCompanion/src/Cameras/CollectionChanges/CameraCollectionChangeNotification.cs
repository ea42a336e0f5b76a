/*
 * Immutable pair of a change action and the cameras it covers. A null camera sequence is rejected,
 * and the sequence is stored as the same reference, not copied.
 */
namespace CameraCompanion.Cameras.CollectionChanges
{
    using System.Collections.Generic;

    using Axis.Core.Contracts;

    public class CameraCollectionChangeNotification
    {
        public CameraCollectionChangeNotification(CameraCollectionChangeAction action, IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));
            this.Action = action;
            this.Cameras = cameras;
        }

        public CameraCollectionChangeAction Action { get; }

        public IEnumerable<Camera> Cameras { get; }
    }
}
