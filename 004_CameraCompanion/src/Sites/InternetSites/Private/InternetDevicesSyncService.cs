/*
 * Copies an InternetSite's devices into local storage: non-camera devices, trusted device and
 * gateway certificates, and cameras with their names, order, links and HTTPS settings.
 * SynchronizeCurrentSiteDevices runs the steps in a fixed order, and the camera steps each re-read
 * cameraListSettingService.Cameras, so every step sees what the steps before it stored. A site
 * camera and a stored camera count as the same when both serial number and video source index
 * match, so one device with several video sources gives several stored cameras. Change
 * notifications go to cameraCollectionChangePublisher only while the site session is logged in;
 * storage is updated either way.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Sites.InternetSites.Private
{
    using Cameras;
    using Cameras.CollectionChanges;
    using Devices.DeviceConnection;
    using Models;
    using NonCameraDevices;
    using SecurityMode;
    using Axis.Core.Logging;

    /// <summary>
    /// Service to manipulate the local camera list based on the current site.
    /// </summary>
    internal class InternetDevicesSyncService : IInternetDevicesSyncService
    {
        /// <summary>
        /// Local camera store; the camera steps read its Cameras list and write back through it.
        /// </summary>
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ISiteSession siteSession;
        private readonly ICameraCollectionChangePublisher cameraCollectionChangePublisher;
        private readonly ICameraListComposer cameraListComposer;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly ISecurityModeService securityModeService;
        private readonly IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper;
        private readonly ITrustedDeviceCertificateCache trustedDeviceCertificateCache;
        private readonly ITrustedGatewayCertificateCache trustedGatewayCertificateCache;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly ICertificateListSettingsService certificateListSettingsService;
        private readonly IDeviceConnectionFactory deviceConnectionFactory;

        public InternetDevicesSyncService(
            ICameraListSettingService cameraListSettingService,
            ISiteSession siteSession,
            ICameraCollectionChangePublisher cameraCollectionChangePublisher,
            ICameraListComposer cameraListComposer,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            ISecurityModeService securityModeService,
            IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper,
            ITrustedDeviceCertificateCache trustedDeviceCertificateCache,
            ITrustedGatewayCertificateCache trustedGatewayCertificateCache,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            ICertificateListSettingsService certificateListSettingsService,
            IDeviceConnectionFactory deviceConnectionFactory)
        {
            this.cameraListSettingService = cameraListSettingService;
            this.siteSession = siteSession;
            this.cameraCollectionChangePublisher = cameraCollectionChangePublisher;
            this.cameraListComposer = cameraListComposer;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.securityModeService = securityModeService;
            this.externalDeviceConfigurationHelper = externalDeviceConfigurationHelper;
            this.trustedDeviceCertificateCache = trustedDeviceCertificateCache;
            this.trustedGatewayCertificateCache = trustedGatewayCertificateCache;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.certificateListSettingsService = certificateListSettingsService;
            this.deviceConnectionFactory = deviceConnectionFactory;
        }

        /// <summary>
        /// Removal runs before renaming and adding, so those steps only meet cameras the site still
        /// lists. Adding runs before reordering, so most site cameras already have a stored entry
        /// to put in order. Links and HTTPS settings are applied last, to the stored entries that
        /// now exist.
        /// </summary>
        public void SynchronizeCurrentSiteDevices(InternetSite internetSite)
        {
            SynchronizeNonCameraDevices(internetSite);
            SynchronizeCertificates(internetSite);
            RemoveCameras(internetSite.Cameras);
            UpdateNameOfCameras(internetSite.Cameras);
            AddNewCameras(internetSite.Cameras);
            ReorderCameras(internetSite);
            UpdateLinks(internetSite.Cameras);
            UpdateHttpsConfigurationOfCameras(internetSite.Cameras);
        }

        /// <summary>
        /// Synchronize the non camera devices from the site.
        /// Adds connection info for new devices to the device connection cache when logged in.
        /// Synchronizes the stored non camera devices with the site.
        /// </summary>
        private void SynchronizeNonCameraDevices(InternetSite internetSite)
        {
            // Connection info is only created while logged in, and only for serial numbers not
            // already cached, so existing cache entries are left as they are. The stored
            // non-camera device settings are synchronized whether or not the session is logged in.
            if (siteSession.IsLoggedIn)
            {
                deviceConnectionInfoCache.AddOrUpdate(internetSite.NonCameraDevices.
                        Where(n => !deviceConnectionInfoCache.HasConnectionInfo(n.SerialNumber)).
                        Select((NonCameraDevice n) => deviceConnectionFactory.CreateDeviceConnection(n)));
            }

            nonCameraDeviceSettingService.Synchronize(internetSite);
        }

        private void SynchronizeCertificates(InternetSite internetSite)
        {
            // Certificate infos returned by the settings service each go into the trusted device
            // cache; gateway certificates come from the cameras' tunnel configuration instead.
            var certificateInfos = certificateListSettingsService.Synchronize(internetSite);
            foreach (var certificateInfo in certificateInfos)
            {
                trustedDeviceCertificateCache.AddOrUpdate(certificateInfo);
            }

            foreach (var certificateInfoFromGateway in GetGatewayCertificates(internetSite.Cameras))
            {
                trustedGatewayCertificateCache.AddOrUpdate(certificateInfoFromGateway);
            }
        }

        /// <summary>
        /// Deferred query that yields one CertificateInfo per camera with a usable thumbprint. A
        /// camera is skipped when it has no serialized config, when its tunnel config does not
        /// parse (the null-conditional then gives a null thumbprint), or when the thumbprint is
        /// blank. For example, three cameras where one has no config and one has a thumbprint of
        /// spaces give a single CertificateInfo.
        /// </summary>
        private IEnumerable<CertificateInfo> GetGatewayCertificates(IEnumerable<Models.InternetCamera> internetSiteCameras)
        {
            return
                from camera in internetSiteCameras
                select new { camera, config = externalDeviceConfigurationHelper.TryGetSerializedConfig(camera) } into both
                where both.config != null
                select new { both.camera, config = both.config, thumbprint = externalDeviceConfigurationHelper.TryParseTunnelConfig(both.config)?.Thumbprint }
                into both
                where !string.IsNullOrWhiteSpace(both.thumbprint)
                select new CertificateInfo(both.camera.SerialNumber, both.thumbprint);
        }

        /// <summary>
        /// The match also requires the stored name to differ, so cameras whose names already agree
        /// are never renamed or reported. With no stored cameras the whole step is skipped.
        /// </summary>
        private void UpdateNameOfCameras(IEnumerable<InternetCamera> internetCameras)
        {
            var localCameras = cameraListSettingService.Cameras;
            if (localCameras.Any())
            {
                var updatedCameras = new List<StoredCamera>();
                foreach (var internetCamera in internetCameras)
                {
                    var localCamera =
                        localCameras.FirstOrDefault(
                            c => c.SerialNumber == internetCamera.SerialNumber && c.VideoSourceIndex == internetCamera.VideoSource &&
                                 c.Name != internetCamera.Name);

                    if (localCamera == null)
                    {
                        continue;
                    }

                    Log.Info("Rename camera: {0}: port{1}", localCamera.SerialNumber, localCamera.VideoSourceIndex);
                    // The notification is composed from the camera objects RenameCamera returns,
                    // not from the ones found in the local list.
                    var updatedCamera = cameraListSettingService.RenameCamera(localCamera, internetCamera.Name);
                    updatedCameras.Add(updatedCamera);
                }

                // Subscribers get a single update for all renamed cameras, and only when at least
                // one was renamed.
                if (updatedCameras.Any() && siteSession.IsLoggedIn)
                {
                    cameraCollectionChangePublisher.NotifyUpdated(cameraListComposer.ComposeCameraList(updatedCameras));
                }
            }
        }

        /// <summary>
        /// Only stored cameras whose HTTPS configuration is not Equal to the site's value are
        /// updated; this step sends no collection notification.
        /// </summary>
        private void UpdateHttpsConfigurationOfCameras(IEnumerable<InternetCamera> internetCameras)
        {
            var localCameras = cameraListSettingService.Cameras;
            if (localCameras.Any())
            {
                foreach (var internetCamera in internetCameras)
                {
                    var localCamera =
                        localCameras.FirstOrDefault(c =>
                            c.SerialNumber == internetCamera.SerialNumber && c.VideoSourceIndex == internetCamera.VideoSource &&
                            !c.HttpsConfiguration.Equals(internetCamera.HttpsConfiguration));

                    if (localCamera == null)
                    {
                        continue;
                    }

                    Log.Info("HttpsConfiguration updated for device: {0}: port{1}", localCamera.SerialNumber, localCamera.VideoSourceIndex);
                    cameraListSettingService.UpdateHttpsConfiguration(localCamera, internetCamera.HttpsConfiguration);
                }
            }
        }

        /// <summary>
        /// Unlike the rename and HTTPS steps there is no difference check, so every matched camera
        /// gets its links rewritten and a log line on each synchronization.
        /// </summary>
        private void UpdateLinks(IEnumerable<InternetCamera> internetCameras)
        {
            var localCameras = cameraListSettingService.Cameras;
            if (localCameras.Any())
            {
                foreach (var internetCamera in internetCameras)
                {
                    var localCamera =
                        localCameras.FirstOrDefault(c => c.SerialNumber == internetCamera.SerialNumber && c.VideoSourceIndex == internetCamera.VideoSource);

                    if (localCamera == null)
                    {
                        continue;
                    }

                    Log.Info($"Updated link information for camera: {localCamera}");
                    cameraListSettingService.UpdateCameraLinks(localCamera, internetCamera.CameraLinks);
                }
            }
        }

        /// <summary>
        /// Builds the stored list in the site's camera order. Stored cameras the site no longer
        /// lists are not in the new list, and a site camera with no stored match is represented by
        /// a new StoredCamera built from it. There is no empty-list guard, so this step runs and,
        /// when logged in, notifies a reorder on every synchronization.
        /// </summary>
        private void ReorderCameras(InternetSite internetSite)
        {
            var orderedCameras = new List<StoredCamera>();
            var localCameras = cameraListSettingService.Cameras;
            foreach (var camera in internetSite.Cameras)
            {
                var localCamera =
                    localCameras.FirstOrDefault(c => c.SerialNumber == camera.SerialNumber && c.VideoSourceIndex == camera.VideoSource);

                orderedCameras.Add(localCamera ?? new StoredCamera(camera));
            }

            cameraListSettingService.ReorderCameras(orderedCameras);
            if (siteSession.IsLoggedIn)
            {
                cameraCollectionChangePublisher.NotifyReordered(cameraListComposer.ComposeCameraList(orderedCameras));
            }
        }

        private void RemoveCameras(IEnumerable<InternetCamera> internetCameras)
        {
            var localCameras = cameraListSettingService.Cameras;
            if (localCameras.Any())
            {
                // Stored cameras with no serial number and video source match on the site are
                // dropped. ToList fixes the set before RemoveRange changes the stored list.
                var camerasToRemove =
                    localCameras.Where(localCamera => !internetCameras.Any(
                        internetCamera => internetCamera.SerialNumber == localCamera.SerialNumber && internetCamera.VideoSource == localCamera.VideoSourceIndex)).ToList();
                if (camerasToRemove.Any())
                {
                    var camerasInfo = string.Join(",", camerasToRemove.Select(c => c.SerialNumber + " source: " + c.VideoSourceIndex));
                    Log.Info("Remove cameras: {0}", camerasInfo);
                    // Removal goes by stored Id, while the notification below is composed from the
                    // removed camera objects kept in the list.
                    cameraListSettingService.RemoveRange(camerasToRemove.Select(camera => camera.Id));
                    if (siteSession.IsLoggedIn)
                    {
                        cameraCollectionChangePublisher.NotifyRemoving(cameraListComposer.ComposeCameraList(camerasToRemove));
                    }
                }
            }
        }

        private void AddNewCameras(IEnumerable<InternetCamera> internetCameras)
        {
            // The stored Cameras list is read inside the predicate, once per site camera, and
            // ToList finishes the query before AddRange changes that list.
            var camerasToAdd =
                internetCameras.Where(
                    internetCamera => !cameraListSettingService.Cameras.Any(c => c.SerialNumber == internetCamera.SerialNumber && c.VideoSourceIndex == internetCamera.VideoSource)).
                    ToList();
            if (camerasToAdd.Any())
            {
                Log.Info("Adding new cameras: {0}", string.Join(",", camerasToAdd.Select(c => c.SerialNumber + " source: " + c.VideoSource)));
                var storedCameras = camerasToAdd.Select(c => new StoredCamera(c)).ToList();
                // The composed list is built once before storage and used for both NotifyAdding
                // and NotifyAdded, so subscribers see the same objects before and after the
                // cameras are stored.
                var newCameras = cameraListComposer.ComposeCameraList(storedCameras);
                if (siteSession.IsLoggedIn)
                {
                    cameraCollectionChangePublisher.NotifyAdding(newCameras);
                }

                // AddRange's returned cameras, not the locally built ones, are used to create
                // connection info.
                var storedNewCameras = cameraListSettingService.AddRange(storedCameras);

                AddNewDeviceConnections(storedNewCameras);

                // NotifyAdded only fires after the cameras are stored and their connection info is
                // cached.
                if (siteSession.IsLoggedIn)
                {
                    cameraCollectionChangePublisher.NotifyAdded(newCameras);
                }
            }
        }

        /// <summary>
        /// Creates connection info only for serial numbers the cache does not yet hold. Each entry
        /// gets a security mode built from the camera's port and HTTPS configuration, null for the
        /// fourth argument, and external device info parsed from the camera links, or null when
        /// parsing fails.
        /// </summary>
        private void AddNewDeviceConnections(IEnumerable<StoredCamera> camerasAdded)
        {
            var deviceConnectionInfos =
                    from camera in camerasAdded
                    where !deviceConnectionInfoCache.HasConnectionInfo(camera.SerialNumber)
                    select new DeviceConnectionInfo(camera.SerialNumber, camera.Address, securityModeService.CreateSecurityModeInfo(camera.Port, camera.HttpsConfiguration), null, externalDeviceConfigurationHelper.TryParseExternalDeviceInfo(camera.CameraLinks, out var externalDeviceInfo) ? externalDeviceInfo : null);

            deviceConnectionInfoCache.AddOrUpdate(deviceConnectionInfos);
        }
    }
}
