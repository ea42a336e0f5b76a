using CameraCompanion.Cameras;
using CameraCompanion.Settings.Models;
using CameraCompanion.NonCameraDevices;
using Common.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Reads the device lists of any site (not only the current one) from the site settings.
    /// </summary>
    internal static class ApplicationSiteSettingsRepositoryExtensions
    {
        public static IEnumerable<StoredCamera> GetCamerasForSite(this IApplicationSiteSettingsRepository repository, Guid siteId)
        {
            return repository.ReadSetting(siteId, nameof(CameraList), new SerializableList<CameraSerializable>())
                .List.Select(c => new StoredCamera(c)).ToList();
        }

        public static IEnumerable<NonCameraDevice> GetOtherDevicesForSite(this IApplicationSiteSettingsRepository repository, Guid siteId)
        {
            return repository.ReadSetting(siteId, nameof(NonCameraDeviceList), new SerializableList<NonCameraDeviceSerializable>())
                .List.Select(n => new NonCameraDevice(n)).ToList();
        }
    }
}
