using CameraCompanion.Settings.Models;
using global::Axis.Core.Contracts;
using global::Common.Settings;
using CameraCompanion.Sites.InternetSites.Models;
using CameraCompanion.Sites;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using global::Axis.Core.Logging;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.Private.CameraListSettingService"/> that its callers use.
    /// </summary>
    public interface ICameraListSettingService
    {
        ReadOnlyCollection<StoredCamera> Cameras { get; }

        ReadOnlyCollection<StoredCamera> AddRange(IList<StoredCamera> cameras);

        bool RemoveCamera(CameraId id);

        ReadOnlyCollection<StoredCamera> RemoveRange(IEnumerable<CameraId> ids);

        StoredCamera RenameCamera(StoredCamera camera, string name);

        void UpdateCameraAddress(string serialNumber, string address);

        StoredCamera UpdateCameraLinks(StoredCamera camera, IReadOnlyList<CameraLink> newLinks);

        void RemoveCameraLinks(StoredCamera camera);

        void UpdateHttpsConfiguration(StoredCamera camera, HttpsConfiguration httpsConfiguration);

        void UpdateHttpsConfiguration(string serialNumber, HttpsConfiguration httpsConfiguration);

        void ReorderCameras(IList<StoredCamera> cameras);

        bool TryGetCamera(string serialNumber, out StoredCamera camera);
    }
}
