using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Devices;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using Common.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.Private.CameraService"/> that its callers use.
    /// </summary>
    public interface ICameraService
    {
        IReadOnlyCollection<Camera> Cameras { get; }

        IReadOnlyCollection<Device> Devices { get; }

        IReadOnlyCollection<Camera> GetCamerasForDevice(string deviceSerialNumber);

        IReadOnlyCollection<Camera> GetCamerasForDevice(Device device);

        IReadOnlyCollection<Camera> GetCamerasForDevice(CameraId cameraId);

        Camera TryGetCamera(CameraId id);

        Camera TryGetCamera(string deviceSerialNumber, uint videoSourceIndex);

        bool TryGetCamera(CameraId id, out Camera camera);

        Device TryGetDevice(string serialNumber);

        bool TryGetDevice(string serialNumber, out Device device);

        bool TryGetDevice(CameraId cameraId, out Device device);

        void AddRange(IEnumerable<StoredCamera> camerasToAdd);

        void Remove(CameraId id);

        void NotifyPasswordChanged(CameraId id, string newPassword);

        System.Threading.Tasks.Task ReorderCamerasAsync(IEnumerable<Camera> cameras);
    }
}
