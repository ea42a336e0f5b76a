/*
 * Declares the stored set of non-camera devices. It offers bulk add-or-update, synchronization
 * against an internet site that returns devices, a full listing, and lookup by serial using the
 * try pattern.
 */
using System.Collections.Generic;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.NonCameraDevices
{
    /// <summary>
    /// Maintains the devices added via Organize page
    /// </summary>
    public interface INonCameraDeviceSettingService
    {
        void AddOrUpdate(IEnumerable<NonCameraDevice> devices);

        IEnumerable<NonCameraDevice> Synchronize(InternetSite internetSite);

        IEnumerable<NonCameraDevice> GetDevices();

        bool TryGetDevice(string serial, out NonCameraDevice device);
    }
}
