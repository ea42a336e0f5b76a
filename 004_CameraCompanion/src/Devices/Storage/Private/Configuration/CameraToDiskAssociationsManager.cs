/*
 * Keeps an in-memory map from each camera to a single disk identifier, so one disk can serve many
 * cameras but a camera has at most one disk. Associate, Disassociate and Switch change the map and
 * then raise AssociationsChanged, while Clear empties it without raising the event. The query
 * methods read the same dictionary and return new lists, so later changes do not alter results
 * already handed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Cameras;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    [SingleInstance]
    internal class CameraToDiskAssociationsManager : ICameraToDiskAssociationsManager
    {
        private readonly IDictionary<CameraId, string> associations;

        public CameraToDiskAssociationsManager()
        {
            associations = new Dictionary<CameraId, string>();
        }

        public event EventHandler<EventArgs> AssociationsChanged;

        public void Associate(CameraId cameraId, string diskId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

            // The indexer overwrites an existing entry, so associating an already associated
            // camera moves it to the new disk rather than adding a second one.
            associations[cameraId] = diskId;

            OnAssociationsChanged();
        }

        public void Disassociate(CameraId cameraId)
        {
            // Removing a camera that has no entry changes nothing, but the event is still raised.
            associations.Remove(cameraId);

            OnAssociationsChanged();
        }

        public void Switch(CameraId cameraId1, CameraId cameraId2)
        {
            // Both cameras must already be associated, or the indexer throws KeyNotFoundException.
            // For example, A on "d1" and B on "d2" end as A on "d2" and B on "d1".
            var disk1 = associations[cameraId1];
            var disk2 = associations[cameraId2];
            // Two cameras on the same disk would swap to the same state, so the method returns
            // early and raises no event.
            if (disk1 == disk2)
            {
                return;
            }

            associations[cameraId1] = disk2;
            associations[cameraId2] = disk1;
            OnAssociationsChanged();
        }

        public IReadOnlyCollection<CameraId> GetAssociatedCameraIds(string diskId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

            return associations.Where(kv => kv.Value == diskId ).Select(kv => kv.Key).ToList();
        }

        public string GetAssociatedDisk(CameraId cameraId)
        {
            // Throws KeyNotFoundException for an unassociated camera, so check IsCameraAssociated
            // first when that is possible.
            return associations[cameraId];
        }

        public IReadOnlyCollection<CameraId> GetCamerasAssociatedWithOtherDisk(CameraId cameraId)
        {
            // An unassociated camera gets an empty list here instead of the exception the indexer
            // in the filter would raise.
            if (!IsCameraAssociated(cameraId))
            {
                return new List<CameraId>();
            }
            return associations.Where(kv => kv.Value != associations[cameraId]).Select(kv => kv.Key).ToList();
        }

        public bool IsCameraAssociated(CameraId id)
        {
            return associations.ContainsKey(id);
        }

        public void Clear()
        {
            // No event is raised here.
            associations.Clear();
        }

        protected virtual void OnAssociationsChanged()
        {
            // The null-conditional call makes raising the event a no-op when there are no
            // subscribers.
            AssociationsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
