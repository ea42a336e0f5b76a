using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Linq;
using System;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// The members of CameraToDiskAssociationsManager that its callers use.
    /// </summary>
    internal interface ICameraToDiskAssociationsManager
    {
        event EventHandler<EventArgs> AssociationsChanged;

        void Associate(CameraId cameraId, string diskId);

        void Disassociate(CameraId cameraId);

        void Switch(CameraId cameraId1, CameraId cameraId2);

        IReadOnlyCollection<CameraId> GetAssociatedCameraIds(string diskId);

        string GetAssociatedDisk(CameraId cameraId);

        IReadOnlyCollection<CameraId> GetCamerasAssociatedWithOtherDisk(CameraId cameraId);

        bool IsCameraAssociated(CameraId id);

        void Clear();
    }
}
