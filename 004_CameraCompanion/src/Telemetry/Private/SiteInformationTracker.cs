/*
 * Sends telemetry about the current site's cameras and non-camera devices. Camera additions are
 * watched from construction, and each added camera produces an AddedCamera event built from its
 * storage and model info. Dispose sends a final snapshot of non-camera devices and device counts,
 * but only when the site session is logged in. The public error methods let callers attach their
 * own data to the same camera record under the Error category. Every event carries an anonymized
 * id derived from the current site.
 */
using System;
using System.Linq;
using static System.Math;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using ByteSizeLib;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Sites;
using Common.Telemetry;
using static System.Convert;

namespace CameraCompanion.Telemetry.Private
{
    [SingleInstance]
    internal class SiteInformationTracker : ISiteInformationTracker, IAutoStartedPlugin, IDisposable
    {
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IDeviceModelService deviceModelService;
        private readonly ICurrentSite currentSite;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly INvrDevicesCache nvrDevicesCache;
        private readonly INvrFirmwareVersionCache nvrFirmwareVersionCache;
        private readonly INvrBrandInfoCache nvrBrandInfoCache;
        private readonly ISiteSession siteSession;
        private readonly ICameraService cameraService;
        /// <summary>
        /// Kept so Dispose can stop the handling of camera additions.
        /// </summary>
        private readonly IDisposable cameraCollectionChangedSubscription;

        public SiteInformationTracker(
            ISelectedStorageService selectedStorageService,
            IDeviceModelService deviceModelService,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            ICurrentSite currentSite,
            INvrDevicesCache nvrDevicesCache,
            INvrFirmwareVersionCache nvrFirmwareVersionCache,
            INvrBrandInfoCache nvrBrandInfoCache,
            ISiteSession siteSession,
            ICameraService cameraService)
        {
            this.selectedStorageService = selectedStorageService;
            this.deviceModelService = deviceModelService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.currentSite = currentSite;
            this.nvrDevicesCache = nvrDevicesCache;
            this.nvrFirmwareVersionCache = nvrFirmwareVersionCache;
            this.nvrBrandInfoCache = nvrBrandInfoCache;
            this.siteSession = siteSession;
            this.cameraService = cameraService;

            // Only Added notifications are handled. Subscribe takes a synchronous callback, so the
            // task for each notification is passed to FailOnFaulted instead of being awaited.
            cameraCollectionChangedSubscription = cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(n => n.Action == CameraCollectionChangeAction.Added)
                .Subscribe(n => OnCameraCollectionAddedAsync(n).FailOnFaulted());
        }

        /// <summary>
        /// The snapshot is sent before unsubscribing. The non-camera device task is not awaited, so
        /// its events can still be emitted after Dispose returns.
        /// </summary>
        public void Dispose()
        {
            if (siteSession.IsLoggedIn)
            {
                TrackAllNonCameraDevicesAsync();
                TrackNumberOfCameras();
                TrackNumberOfNonCameraDevices();
            }

            cameraCollectionChangedSubscription.Dispose();
        }

        /// <summary>
        /// Nothing happens here because all tracking is already wired up in the constructor.
        /// </summary>
        public void Start()
        {
        }

        /// <summary>
        /// The device list is materialized once, and then one task per device runs concurrently.
        /// With no devices, the combined task completes at once.
        /// </summary>
        public Task TrackAllNonCameraDevicesAsync()
        {
            return Task.WhenAll(
                nonCameraDeviceSettingService.GetDevices().ToList().Select(SendNonCameraDeviceInformationAsync));
        }

        public void TrackNumberOfCameras()
        {
            // Count is never negative, so the conversion to an unsigned value always fits.
            var numberOfCameras = ToUInt32(cameraService.Cameras.Count());
            var siteId = TelemetryGuidAnonymizer.GenerateSiteId(currentSite.Value);
            var trackData = TrackData.Create().AddNumberOfCameras(numberOfCameras).AddSiteId(siteId);

            Track.Event(TelemetryCategory.Cameras, TelemetryLabel.NumberOfCameras, trackData);
        }

        public void TrackNumberOfNonCameraDevices()
        {
            var numberOfNonCameraDevices = ToUInt32(nonCameraDeviceSettingService.GetDevices().Count());

            var siteId = TelemetryGuidAnonymizer.GenerateSiteId(currentSite.Value);
            var trackData = TrackData.Create().AddNumberOfNonCameraDevices(numberOfNonCameraDevices).AddSiteId(siteId);

            Track.Event(TelemetryCategory.Cameras, TelemetryLabel.NumberOfNonCameraDevices, trackData);
        }

        public Task TrackCameraErrorInformationAsync(Camera camera, TrackData data)
        {
            return TrackErrorAsync(TelemetryLabel.ConfigurationUnsuccessful, camera, data);
        }

        public Task TrackStorageErrorInformationAsync(Camera camera, TrackData data)
        {
            return TrackErrorAsync(TelemetryLabel.StorageErrorEncountered, camera, data);
        }

        /// <summary>
        /// Builds the camera's standard record first and then appends the caller's data, so both
        /// sets of fields travel in one Error event.
        /// </summary>
        private async Task TrackErrorAsync(TelemetryLabel label, Camera camera, TrackData data)
        {
            var trackData = await GetCameraTrackDataAsync(camera);
            trackData.Append(data);
            Track.Event(TelemetryCategory.Error, label, trackData);
        }

        /// <summary>
        /// Math.Round uses banker's rounding by default, so a value of 2.5 MB becomes 2 and 3.5
        /// becomes 4. Convert.ToInt32 throws OverflowException when the result exceeds Int32 range.
        /// </summary>
        private static int GetSizeInMegaBytes(long sizeInKiloBytes)
        {
            var storageSizeInMegaBytes = ByteSize.FromKiloBytes(sizeInKiloBytes).MegaBytes;

            return ToInt32(Round(storageSizeInMegaBytes));
        }

        /// <summary>
        /// Each camera in one notification is tracked concurrently, and the returned task completes
        /// when every camera's event has been sent.
        /// </summary>
        private Task OnCameraCollectionAddedAsync(CameraCollectionChangeNotification notification)
        {
            return Task.WhenAll(notification.Cameras.Select(TrackCameraChangedAsync));
        }

        private async Task TrackCameraChangedAsync(Camera camera)
        {
            TrackData trackData = await GetCameraTrackDataAsync(camera);

            Track.Event(TelemetryCategory.Cameras, TelemetryLabel.AddedCamera, trackData);
        }

        private async Task SendNonCameraDeviceInformationAsync(NonCameraDevice nonCameraDevice)
        {
            TrackData trackData = await GetNonCameraDevicePropertiesAsync(nonCameraDevice);

            Track.Event(TelemetryCategory.Cameras, TelemetryLabel.AddedNonCameraDevice, trackData);
        }

        /// <summary>
        /// The lookups are awaited one after another and are all keyed by the device's serial
        /// number. The brand info supplies both the product type and the device name, and
        /// devicesConnected counts the cached entries for this device.
        /// </summary>
        private async Task<TrackData> GetNonCameraDevicePropertiesAsync(NonCameraDevice nonCameraDevice)
        {
            Parameter.RequiresNotNull(nonCameraDevice);

            var deviceCacheEnumerable = await nvrDevicesCache.GetAsync(nonCameraDevice.SerialNumber);
            var firmwareVersion = await nvrFirmwareVersionCache.TryGetAsync(nonCameraDevice.SerialNumber);
            var brandInfo = await nvrBrandInfoCache.TryGetAsync(nonCameraDevice.SerialNumber);
            var devicesConnected = ToUInt32(deviceCacheEnumerable.Count());

            var siteId = TelemetryGuidAnonymizer.GenerateSiteId(currentSite.Value);
            var trackData = TrackData.Create()
                .AddDeviceId(TelemetryGuidAnonymizer.GenerateId(nonCameraDevice.SerialNumber))
                .AddSiteId(siteId)
                .AddProductType(brandInfo)
                .AddDeviceName(brandInfo)
                .AddDevicesConnected(devicesConnected)
                .AddFirmwareVersion(firmwareVersion);

            return trackData;
        }

        /// <summary>
        /// Storage is looked up by the camera's Id, but model info is looked up by its serial
        /// number. The camera id is derived from both the serial number and the video source index,
        /// so each source of a multi-source device gets its own id.
        /// </summary>
        private async Task<TrackData> GetCameraTrackDataAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);

            var site = currentSite.Value;
            var storage = await selectedStorageService.GetSelectedStorageAsync(camera.Id);
            var modelInfo = await deviceModelService.GetModelInfoAsync(camera.SerialNumber);

            var cameraId = TelemetryGuidAnonymizer.GenerateCameraId(camera.SerialNumber, camera.VideoSourceIndex);
            // All storage fields stay null when the camera has no selected storage.
            int? storageUsed = null;
            int? storageTotal = null;
            var storageFull = (string)null;
            var recordingsKeepFor = (int?)null;
            var storageStatus = (string)null;

            if (storage != null)
            {
                // Used space is total minus free. For example, 2,000,000 KB total with 500,000 KB
                // free reports the size for 1,500,000 KB.
                storageUsed = GetSizeInMegaBytes(storage.TotalSizeInKB - storage.FreeSizeInKB);
                storageTotal = GetSizeInMegaBytes(storage.TotalSizeInKB);
                // bool.ToString yields "True" or "False" before it is formatted.
                storageFull = storage.IsStorageFull.ToString().FormatInvariant();
                recordingsKeepFor = storage.CleanupMaxAge;
                storageStatus = storage.StorageStatus.ToInvariantString();
            }

            var siteId = TelemetryGuidAnonymizer.GenerateSiteId(site);
            var trackData = TrackData.Create()
                .AddSiteId(siteId)
                .AddProductType(modelInfo)
                .AddFirmwareVersion(modelInfo)
                .AddCameraModelName(modelInfo)
                .AddCameraId(cameraId)
                .AddStorageUsed(storageUsed)
                .AddStorageTotal(storageTotal)
                .AddStorageFull(storageFull)
                .AddRecordingsKeepFor(recordingsKeepFor)
                .AddStorageStatus(storageStatus)
                .AddIsCompanionRecorder(IsCompanionRecorder(storage));
            return trackData;
        }

        private static bool IsCompanionRecorder(IStorage storage)
        {
            // A StreamStorage always counts as a companion recorder. A NetworkDeviceStorage counts
            // only when its flag is true. A null storage or any other type counts as false.
            return storage is StreamStorage ||
                   (storage as NetworkDeviceStorage)?.IsCompanionRecorder == true;
        }
    }
}
