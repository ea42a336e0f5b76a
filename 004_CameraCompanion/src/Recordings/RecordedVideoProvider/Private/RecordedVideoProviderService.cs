/*
 * Maps a camera serial number to the serial number of the device that holds its recordings, and
 * creates that device on request. A lookup reads the current site's camera list and keeps the
 * answer in a concurrent in-memory cache. A device-removal notification drops the cached entry for
 * the removed serial, and Dispose ends that subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Linq;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.Sites;

namespace CameraCompanion.Recordings.RecordedVideoProvider.Private
{
    [SingleInstance]
    internal sealed class RecordedVideoProviderService : IRecordedVideoProviderService, IDisposable
    {
        private readonly ISiteService siteService;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly IDeviceFactory deviceFactory;

        /// <summary>
        /// Keys are camera serial numbers and values are the resolved provider serials. The two are
        /// equal when a camera provides its own recordings.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> cache;
        private readonly IDisposable subscription;

        public RecordedVideoProviderService(
            ISiteService siteService,
            ICameraListSettingService cameraListSettingService,
            IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
            IDeviceFactory deviceFactory)
        {
            this.siteService = siteService;
            this.cameraListSettingService = cameraListSettingService;
            this.deviceFactory = deviceFactory;
            cache = new ConcurrentDictionary<string, string>();

            // Only Removing changes clear entries, and only the entry keyed by the removed
            // device's serial. Other cameras mapped to that device keep their entries.
            subscription = deviceCollectionChangeNotifier
                .DeviceCollectionChanges
                .Where(change => change.Action == DeviceCollectionChangeAction.Removing)
                .Subscribe(n => cache.TryRemove(n.SerialNumber, out var _));
        }

        public void Dispose()
        {
            subscription?.Dispose();
        }

        /// <inheritdoc />
        public Device GetDevice(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            var rvpSerialNumber = Get(serialNumber);
            return deviceFactory.Create(rvpSerialNumber);
        }

        public string Get(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            if (cache.TryGetValue(serialNumber, out var cachedRvpSerialNumber))
            {
                Log.Debug($"Found recorded video provider for {serialNumber} in the in-memory cache. Recorded video provider: {cachedRvpSerialNumber}.");
                return cachedRvpSerialNumber;
            }

            // The fallbacks below return the input serial without caching it. A later call can
            // then still resolve it once a site is loaded or the camera appears in the list.
            if (siteService.CurrentSite == null)
            {
                Log.Warn("No current site.");
                return serialNumber;
            }

            var camera = cameraListSettingService.Cameras.FirstOrDefault(c => c.SerialNumber == serialNumber);
            if (camera == null)
            {
                Log.Warn($"Could not find recorded video provider, using default '{serialNumber}'");
                return serialNumber;
            }

            // Takes the first link in list order that is either kind; neither kind is preferred.
            // With no such link the camera is its own provider, logged as Self.
            var deviceLink = camera.CameraLinks.FirstOrDefault(l => l.LinkType == "RecordedVideoProvider" || l.LinkType == "Tunnel");
            var resolvedRvpSerialNumber = deviceLink != null
                ? deviceLink.SerialNumber
                : serialNumber;
            Log.Debug("Found recorded video provider for {0} in stored site. Recorded video provider: {1}. Type: {2}", serialNumber, resolvedRvpSerialNumber, deviceLink?.LinkType ?? "Self");

            AddOrUpdate(serialNumber, resolvedRvpSerialNumber);

            return resolvedRvpSerialNumber;
        }

        public void AddOrUpdate(string serialNumber, string rvpSerialNumber)
        {
            // Overwrites any existing entry, so an explicit call replaces a value cached by Get.
            cache.AddOrUpdate(serialNumber, rvpSerialNumber, (k, v) => rvpSerialNumber);
        }
    }
}
