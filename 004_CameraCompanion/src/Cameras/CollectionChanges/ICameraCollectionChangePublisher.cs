/*
 * The publishing side of camera collection changes. Adding and removing each have a before and an
 * after call, while update and reorder have one call each, and every call takes a batch of
 * cameras.
 */
using System.Collections.Generic;

namespace CameraCompanion.Cameras.CollectionChanges
{
    internal interface ICameraCollectionChangePublisher
    {
        void NotifyAdding(IEnumerable<Camera> cameras);
        void NotifyAdded(IEnumerable<Camera> cameras);
        void NotifyRemoving(IEnumerable<Camera> cameras);
        void NotifyRemoved(IEnumerable<Camera> cameras);
        void NotifyUpdated(IEnumerable<Camera> cameras);
        void NotifyReordered(IEnumerable<Camera> cameras);
    }
}
