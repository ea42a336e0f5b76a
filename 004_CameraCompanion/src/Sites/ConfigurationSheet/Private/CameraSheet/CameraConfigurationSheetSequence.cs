/*
 * Gathers everything needed for one camera's configuration sheet: general settings, continuous and
 * motion recording setups, the storage they record to, the NVR address, IPv6, HTTPS and audio
 * status, a small snapshot and the camera's clock. GetConfigurationDataAsync checks connectivity
 * first and refreshes caches, then runs the full collection in GetCameraConfigurationDataAsync.
 * Contact and credential problems are turned into a result that has a status and mostly empty
 * fields, built by the same BuildCameraConfigurationDataAsync used for successful reads. Per-value
 * lookups go through TryRetrieveValueAsync, so an NVR or VAPIX failure blanks only that value,
 * while NoContactException and InvalidCredentialsException abort the whole collection and reach
 * the outer handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using Vapix = Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Https;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Media.Audio.Configuration;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv6;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.CameraSheet
{
    /// <summary>
    /// Holds no per-call state; every value is fetched from the injected services during a call and
    /// passed along as arguments.
    /// </summary>
    internal class CameraConfigurationSheetSequence : ICameraConfigurationSheetSequence
    {
        /// <summary>
        /// Compared with the camera's network boot-protocol parameter to decide whether it uses
        /// DHCP.
        /// </summary>
        private const string Dhcp = "dhcp";
        /// <summary>
        /// Snapshots are requested at 320x240, which keeps the stream embedded in the sheet small.
        /// </summary>
        private readonly Resolution snapshotResolution = new Resolution(320, 240);

        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly ICameraSnapshotService cameraSnapshotService;
        private readonly IAudioConfigurationService audioConfigurationService;
        private readonly ICurrentUserService currentUserService;
        private readonly IIpAddressDeviceClient ipAddressDeviceClient;
        private readonly IDateTimeService dateTimeService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IConnectivityService connectivityService;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly ICacheRefreshService cacheRefreshService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly INvrIpv6ClientWrapper nvrIpv6ClientWrapper;
        private readonly IDeviceFactory deviceFactory;
        private readonly IDiskCache diskCache;
        private readonly IHttpsStatusService httpsStatusService;
        private readonly IApiService apiService;

        public CameraConfigurationSheetSequence(IParamClientWrapper paramClientWrapper, IRecordConfigurationService recordConfigurationService,
            ICameraSnapshotService cameraSnapshotService, IAudioConfigurationService audioConfigurationService, ICurrentUserService currentUserService,
            IIpAddressDeviceClient ipAddressDeviceClient, IDateTimeService dateTimeService, IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IConnectivityService connectivityService, ISelectedStorageService selectedStorageService, ICacheRefreshService cacheRefreshService,
            INonCameraDeviceSettingService nonCameraDeviceSettingService, INvrIpv6ClientWrapper nvrIpv6ClientWrapper, IDeviceFactory deviceFactory,
            IDiskCache diskCache, IHttpsStatusService httpsStatusService, IApiService apiService)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.recordConfigurationService = recordConfigurationService;
            this.cameraSnapshotService = cameraSnapshotService;
            this.audioConfigurationService = audioConfigurationService;
            this.currentUserService = currentUserService;
            this.ipAddressDeviceClient = ipAddressDeviceClient;
            this.dateTimeService = dateTimeService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.connectivityService = connectivityService;
            this.selectedStorageService = selectedStorageService;
            this.cacheRefreshService = cacheRefreshService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.nvrIpv6ClientWrapper = nvrIpv6ClientWrapper;
            this.deviceFactory = deviceFactory;
            this.diskCache = diskCache;
            this.httpsStatusService = httpsStatusService;
            this.apiService = apiService;
        }


        /// <summary>
        /// Never throws for contact or credential problems: each such case returns data built with
        /// a status and empty details, while other exceptions propagate.
        /// </summary>
        public async Task<CameraConfigurationData> GetConfigurationDataAsync(Camera camera, CancellationToken ct)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(camera);
            Log.Info("Start getting camera configuration data from camera: {0}", camera);

            // Connectivity is checked before any other call, so an unreachable or rejected camera
            // yields a result without waiting on each individual lookup.
            var connectivityResult = await connectivityService.CheckConnectivityAsync(ProductType.Camera, camera.Device, ct);
            if(connectivityResult == ConnectivityResult.InvalidCredentials)
            {
                Log.Warn($"Invalid credentials for camera when saving configuration sheet: {camera}");
                return await BuildEmptyCameraConfigurationDataAsync(camera, ConfigurationStatus.InvalidCredentials, await GetNvrAddressAsync(camera), ct);
            }

            // An untrusted certificate is reported with the same InvalidCredentials status as bad
            // credentials.
            if(connectivityResult == ConnectivityResult.UntrustedCertificate)
            {
                Log.Warn($"Untrusted certificate for camera when saving configuration sheet: {camera}");
                return await BuildEmptyCameraConfigurationDataAsync(camera, ConfigurationStatus.InvalidCredentials, await GetNvrAddressAsync(camera), ct);
            }

            // Any other non-Ok result, whatever its cause, is reported as NoContact.
            if(connectivityResult != ConnectivityResult.Ok)
            {
                Log.Warn($"Unable to contact camera when saving configuration sheet: {camera}");

                return await BuildEmptyCameraConfigurationDataAsync(camera, ConfigurationStatus.NoContact, await GetNvrAddressAsync(camera), ct);
            }
            // A cache refresh failure is logged only; the sheet is still built from whatever the
            // caches hold.
            try
            {
                await cacheRefreshService.RefreshCachesAsync(camera, false);
            }
            catch(Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Failed to refresh caches for camera {camera}. Exception: {e}");
            }

            // These catches handle exceptions that TryRetrieveValueAsync rethrows, plus the
            // InvalidCredentialsException raised for a non-administrator user.
            try
            {
                return await GetCameraConfigurationDataAsync(camera, ct);
            }
            catch(NoContactException e)
            {
                Log.Warn($"Unable to contact camera when saving configuration sheet: {camera} {e}");
                
                return await BuildEmptyCameraConfigurationDataAsync(camera, ConfigurationStatus.NoContact, await GetNvrAddressAsync(camera), ct);
            }
            catch(InvalidCredentialsException e)
            {
                Log.Warn($"Invalid credentials for camera when saving configuration sheet: {camera}, {e}");
                return await BuildEmptyCameraConfigurationDataAsync(camera, ConfigurationStatus.InvalidCredentials, await GetNvrAddressAsync(camera), ct);
            }
        }

        /// <summary>
        /// Supplies null parameters, storages, snapshot and date, an empty recording list and
        /// Unknown statuses. BuildCameraConfigurationDataAsync still reads the connection-info and
        /// disk caches, so the tunnel and SD slot count are filled even for a failed camera.
        /// </summary>
        private async Task<CameraConfigurationData> BuildEmptyCameraConfigurationDataAsync(Camera camera, ConfigurationStatus status,
            string nvrAddress, CancellationToken ct)
        {
            return await BuildCameraConfigurationDataAsync(camera, status, null,
                new List<CameraRecordConfiguration>(), null, null, CameraAudioStatus.Unknown,
                nvrAddress, Ipv6Status.Unknown, HttpsStatus.Unknown, null, ct);
        }

        /// <summary>
        /// The order is significant: the date and parameters are read before the administrator
        /// check, and the snapshot is taken only after the recording configuration is known to be
        /// usable.
        /// </summary>
        private async Task<CameraConfigurationData> GetCameraConfigurationDataAsync(Camera camera, CancellationToken ct)
        {
            var currentDateTime = await GetDateAndTimeAsync(camera, ct);
            var parameterData = await GetParameterDataAsync(camera, ct);

            // Throwing InvalidCredentialsException here makes the caller return an
            // InvalidCredentials result, even though the camera itself accepted the connection.
            if(currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
            {
                throw new InvalidCredentialsException("Can not get recording configuration when not logged in as admin.");
            }
            var status = ConfigurationStatus.Ok;

            // A RepairableConfigurationException that leaves TryRetrieveValueAsync turns into an
            // empty list and the ConfigurationError status. An NVR or VAPIX failure is absorbed by
            // that helper instead, which yields a null list while the status stays Ok.
            IEnumerable<CameraRecordConfiguration> recordConfig;
            try
            {
                recordConfig = await GetCameraRecordConfigurationAsync(camera, ct);
            }
            catch(RepairableConfigurationException e)
            {
                recordConfig = new List<CameraRecordConfiguration>();
                Log.Warn($"Stream profile(s) is missing on camera {camera} {e}");
                status = ConfigurationStatus.ConfigurationError;
            }
            var storages = await GetStoragesForCameraAsync(camera);
            var nvrAddress = await GetNvrAddressAsync(camera);

            var ipv6Status = await GetIpv6StatusAsync(camera, ct);

            // When the status is ConfigurationError the snapshot stays null and is not requested.
            Stream snapshot = null;
            if(status == ConfigurationStatus.Ok)
            {
                snapshot = await GetSnapshotAsync(camera, ct);
            }

            var audioStatus = await GetAudioStatusAsync(camera, ct);
            var httpsStatus = await GetHttpsStatusAsync(camera.SerialNumber, ct);

            Log.Info($"Finished getting camera configuration data from camera: {camera}");
            return await BuildCameraConfigurationDataAsync(camera, status, parameterData,
                recordConfig, storages, snapshot, audioStatus, nvrAddress, ipv6Status, httpsStatus, currentDateTime, ct);
        }

        /// <summary>
        /// Shared by the successful and the empty paths; each parameter except camera may be null
        /// or empty, and the helpers it calls handle those cases.
        /// </summary>
        private async Task<CameraConfigurationData> BuildCameraConfigurationDataAsync(Camera camera, ConfigurationStatus status, NameValueCollection parameters,
            IEnumerable<CameraRecordConfiguration> recordConfigurations, IEnumerable<IStorage> storages, Stream snapshotStream, CameraAudioStatus audioStatus,
            string nvrAddress, Ipv6Status ipv6Status, HttpsStatus httpsStatus, DateTime? dateTime, CancellationToken ct)
        {
            // The tunnel value given to the result comes from this cached connection info.
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(camera.SerialNumber);

            // Only the boot protocol, product short name and firmware version are read from the
            // parameters here.
            CameraGeneralData generalData = GetGeneralCameraData(parameters, audioStatus, ipv6Status, httpsStatus, dateTime);

            CameraRecordConfiguration continuousConfiguration = GetContinuousRecordConfiguration(recordConfigurations);
            CameraRecordConfiguration motionConfiguration = GetMotionRecordConfiguration(recordConfigurations);
            // The recording configurations are picked first because the storage lookup needs their
            // StorageId.
            CameraStorageData cameraStorageData = await TryGetStorageAsync(storages, continuousConfiguration, motionConfiguration, ct);
            // Reads the disk cache rather than the camera.
            int numberOfSDSlotsOnDevice = await GetNumberOfSDSlotsOnDeviceAsync(camera.SerialNumber);

            return new CameraConfigurationData(camera, generalData, continuousConfiguration,
                motionConfiguration, status, cameraStorageData, numberOfSDSlotsOnDevice, snapshotStream, nvrAddress, deviceConnectionInfo.Tunnel);
        }

        /// <summary>
        /// An NVR or VAPIX failure yields the default CameraAudioStatus value instead of an
        /// exception.
        /// </summary>
        private Task<CameraAudioStatus> GetAudioStatusAsync(Camera camera, CancellationToken ct)
        {
            return TryRetrieveValueAsync(audioConfigurationService.GetAudioStatusAsync(camera.Id, ct), "audio status");
        }

        /// <summary>
        /// Not wrapped in TryRetrieveValueAsync, so any exception from the HTTPS status service
        /// propagates unchanged.
        /// </summary>
        private Task<HttpsStatus> GetHttpsStatusAsync(string serialNumber, CancellationToken ct)
        {
            return httpsStatusService.GetAsync(serialNumber, ct);
        } 

        /// <summary>
        /// Returns null on an NVR or VAPIX failure, and the sheet is then built without a snapshot.
        /// </summary>
        private Task<Stream> GetSnapshotAsync(Camera camera, CancellationToken ct)
        {
            return TryRetrieveValueAsync(cameraSnapshotService.GetSnapshotAsync(camera, ct, snapshotResolution), "snapshot");
        }

        /// <summary>
        /// Returns the default Ipv6Status value on an NVR or VAPIX failure.
        /// </summary>
        private Task<Ipv6Status> GetIpv6StatusAsync(Camera camera, CancellationToken ct)
        {
            return TryRetrieveValueAsync(ipAddressDeviceClient.GetIpv6StatusAsync(camera.Device, ct), "Ipv6 Status");
        }

        /// <summary>
        /// Returns null on an NVR or VAPIX failure; the continuous and motion lookups treat null as
        /// having no configuration.
        /// </summary>
        private Task<IEnumerable<CameraRecordConfiguration>> GetCameraRecordConfigurationAsync(Camera camera, CancellationToken ct)
        {
            return TryRetrieveValueAsync(recordConfigurationService.GetCameraRecordConfigurationAsync(camera, ct), "camera record configuration");
        }

        /// <summary>
        /// All these parameters are fetched in one request from the camera.
        /// </summary>
        private static readonly List<string> RequestParameters = new List<string>
        {
            Network.BootProto, Brand.ProdShortName, Vapix.Parameters.Properties.Image.I(0).Resolution,
            Vapix.Parameters.Properties.Firmware.Version, Vapix.Parameters.ImageSource.I(0).CameraTiltOrientation,
            Image.I_All.Enabled, Vapix.Parameters.Properties.Image.NbrOfViews, Vapix.Parameters.ImageSource.NbrOfSources,
            Brand.ProdType, Vapix.Parameters.Properties.VideoOutputControl.OutputType, Vapix.Parameters.Properties.VideoOutputControl.VideoOutputControl,
            Vapix.Parameters.Properties.System.Architecture, Vapix.Parameters.Properties.System.Soc
        };
        /// <summary>
        /// A null result on NVR or VAPIX failure makes GetGeneralCameraData use its fallback
        /// values.
        /// </summary>
        private Task<NameValueCollection> GetParameterDataAsync(Camera camera, CancellationToken ct)
        {
            return TryRetrieveValueAsync(paramClientWrapper.GetParametersAsync(camera.Device, RequestParameters, ct), "parameter info");
        }

        /// <summary>
        /// Uses the response's TryGetResponse pattern, so an unsuccessful response is logged at
        /// Info level instead of being thrown.
        /// </summary>
        private async Task<DateTime> GetDateAndTimeAsync(Camera camera, CancellationToken ct)
        {
            var getDateTimeResponse = await dateTimeService.GetDateTimeAsync(camera.Device, ProductType.Camera, ct);
            if(getDateTimeResponse.TryGetResponse(out DateTime dateTime))
            {
                return dateTime;
            }

            Log.Info("Failed to get date and time from camera.");
            // default(DateTime) is DateTime.MinValue, and it reaches the result as a value, not as
            // null.
            return default;
        }

        /// <summary>
        /// Null input is logged and gives null; otherwise the first configuration with the
        /// Continuous type is returned, or null if there is none.
        /// </summary>
        private static CameraRecordConfiguration GetContinuousRecordConfiguration(IEnumerable<CameraRecordConfiguration> recordConfigurations)
        {
            if(recordConfigurations == null)
            {
                Log.Info($"{nameof(recordConfigurations)} is null");
                return null;
            }
            return recordConfigurations.FirstOrDefault(c => c.RecordingType == RecordingType.Continuous);
        }

        /// <summary>
        /// Matches both motion and custom recording types via IsMotionOrCustomType; when several
        /// match, the first one in enumeration order wins.
        /// </summary>
        private static CameraRecordConfiguration GetMotionRecordConfiguration(IEnumerable<CameraRecordConfiguration> recordConfigurations)
        {
            if(recordConfigurations == null)
            {
                Log.Info($"{nameof(recordConfigurations)} is null");
                return null;
            }
            return recordConfigurations.FirstOrDefault(c => c.RecordingType.IsMotionOrCustomType());
        }

        /// <summary>
        /// The selected-storage map links each storage to its cameras; only storages whose camera
        /// list contains this camera are kept.
        /// </summary>
        private async Task<IEnumerable<IStorage>> GetStoragesForCameraAsync(Camera camera)
        {
            // A null map from a failed lookup becomes an empty dictionary, so the method returns
            // an empty sequence rather than null. The Where/Select chain is deferred and is
            // evaluated only when the result is enumerated.
            return (await TryRetrieveValueAsync(selectedStorageService.GetSelectedStoragesAsync(camera.SerialNumber), "storages")
                ?? new Dictionary<IStorage, IEnumerable<Camera>>())
                .Where(kvp => kvp.Value.Contains(camera))
                .Select(s => s.Key);
        }

        /// <summary>
        /// Returns an empty string when there is no storage or its type is neither of the two
        /// handled kinds, including when the lookup failed and returned null.
        /// </summary>
        private async Task<string> GetNvrAddressAsync(Camera camera)
        {
            var storage = await TryRetrieveValueAsync(selectedStorageService.GetSelectedStorageAsync(camera.Id), "NVR address");
            // A network device storage gives its own Address directly; a stream storage asks the
            // recorder for an IPv6 address first.
            switch(storage)
            {
                case NetworkDeviceStorage networkDeviceStorage: return networkDeviceStorage.Address;
                case StreamStorage nvrStorage: return await GetStorageAddressAsync(nvrStorage);
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Prefers the recorder's IPv6 address; falls back to the address stored in the device
        /// settings, then to an empty string. NVR and VAPIX failures from the IPv6 call are
        /// logged and the settings address is used instead.
        /// </summary>
        private async Task<string> GetStorageAddressAsync(StreamStorage storage)
        {
            // Stays null if either catch runs, which sends control to the settings fallback below.
            Ipv6Info ipv6Info = null;
            try
            {
                // Runs with CancellationToken.None, so cancelling the sheet does not stop this
                // recorder call. Exceptions other than the two caught below propagate.
                ipv6Info = await nvrIpv6ClientWrapper.GetIpv6InfoAsync(deviceFactory.Create(storage.NvrSerial), CancellationToken.None);
            }
            catch(Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrException e)
            {
                Log.Warn($"Could not get IPv6 for device {storage.NvrSerial}. {e}.");
            }
            catch(VapixException e)
            {
                Log.Warn($"Could not get IPv6 for device {storage.NvrSerial}. {e}.");
            }

            // An address that is null, empty or whitespace counts as missing.
            if(!string.IsNullOrWhiteSpace(ipv6Info?.Ipv6Address))
            {
                return ipv6Info.Ipv6Address;
            }
            // Falls back to the address stored in the non-camera device settings for this recorder
            // serial, or an empty string if no such device is registered.
            NonCameraDevice nonCameraDevice;
            return nonCameraDeviceSettingService.TryGetDevice(storage.NvrSerial, out nonCameraDevice) ? nonCameraDevice.Address : string.Empty;
        }

        /// <summary>
        /// Returns null when there is no recording configuration or when the recorder cannot be
        /// reached. Disk-management support is checked only for storage on a recorder.
        /// </summary>
        private async Task<CameraStorageData> TryGetStorageAsync(IEnumerable<IStorage> storages, CameraRecordConfiguration continuous, CameraRecordConfiguration motion, CancellationToken ct)
        {
            // Continuous recording takes precedence: if a camera has both a continuous
            // configuration and a motion configuration, only the continuous StorageId is used to
            // find the storage.
            CameraRecordConfiguration recordConfig = continuous ?? motion;
            if(recordConfig == null)
            {
                return null;
            }

            // The storage is matched by comparing its VapixDiskId with the configuration's
            // StorageId; with no match, or null storages, storage stays null and is still wrapped
            // below.
            var storage = storages?.FirstOrDefault(s => s.VapixDiskId == recordConfig.StorageId);
            // Local or otherwise non-stream storage, or a stream storage with a blank recorder
            // serial, gets storage data without the disk-management flag.
            if(!TryGetNvrSerialNumber(storage, out string nvrSerial) || string.IsNullOrWhiteSpace(nvrSerial))
            {
                return new CameraStorageData(storage);
            }

            // Builds a device for the recorder from its serial so the API check below goes to the
            // recorder, not to the camera.
            Device nvrDevice = deviceFactory.Create(nvrSerial);
            bool isDiskManagementSupported;
            try
            {
                // Asks whether the recorder offers the "disk-management" API.
                isDiskManagementSupported = await apiService.IsApiAvailableAsync(nvrDevice, "disk-management", ct);
            }
            catch(VapixException e)
            {
                Log.Warn($"Could not contact the recorder {nvrDevice.SerialNumber}: {e}");
                // A recorder that cannot be reached drops the whole storage section to null, not
                // just the disk-management flag.
                return null;
            }

            return new CameraStorageData(storage, isDiskManagementSupported);
        }

        /// <summary>
        /// Returns true for any StreamStorage even if its NvrSerial is blank, so callers also check
        /// the serial itself.
        /// </summary>
        private static bool TryGetNvrSerialNumber(IStorage cameraStorage, out string nvrSerial)
        {
            if(cameraStorage is StreamStorage nvrStorage)
            {
                nvrSerial = nvrStorage.NvrSerial;
                return true;
            }

            // Non-stream storage and null storage both give an empty serial and false.
            nvrSerial = string.Empty;
            return false;
        }

        /// <summary>
        /// Counts the cached disks that are flagged as SD cards; for example, a cache holding one
        /// SD card and one network share gives 1.
        /// </summary>
        private async Task<int> GetNumberOfSDSlotsOnDeviceAsync(string serialNumber)
        {
            var disksOnDevice = (await diskCache.GetDiskInfoAsync(serialNumber)).Disks;
            return disksOnDevice.Count(d => d.IsSDCard);
        }

        /// <summary>
        /// With no parameters, DHCP is reported as false and the product name and firmware version
        /// as empty strings, while the statuses and date are passed through unchanged.
        /// </summary>
        private static CameraGeneralData GetGeneralCameraData(NameValueCollection parameters, CameraAudioStatus audioStatus, Ipv6Status ipv6Status, HttpsStatus httpsStatus, DateTime? dateTime)
        {
            if(parameters == null)
            {
                return new CameraGeneralData(false, string.Empty, string.Empty, audioStatus, ipv6Status, httpsStatus, dateTime);
            }

            // The match is an exact, case-sensitive string comparison, so "dhcp" counts as DHCP
            // and "DHCP" or a missing value do not. A missing name or firmware key is passed on as
            // null.
            return new CameraGeneralData(parameters[Network.BootProto] == Dhcp,
                parameters[Brand.ProdShortName], parameters[Vapix.Parameters.Properties.Firmware.Version], audioStatus, ipv6Status, httpsStatus, dateTime);
        }

        /// <summary>
        /// Starts no work of its own; it only awaits a task the caller has already started, so the
        /// call runs even if the result is later discarded.
        /// </summary>
        private static async Task<T> TryRetrieveValueAsync<T>(Task<T> task, string valueDescriptor)
        {
            try
            {
                return await task;
            }
            catch(NoContactException)
            {
                // Contact and credential failures are rethrown so they reach the catches in
                // GetConfigurationDataAsync and replace the whole sheet with a status result.
                throw;
            }
            catch(InvalidCredentialsException)
            {
                throw;
            }
            catch(NvrException e)
            {
                // The log message says NVR for every value, including camera-only values such as
                // the snapshot.
                Log.Warn($"Failed to get {valueDescriptor} from NVR . Error: {e.Message}");
                // default is null for reference results such as streams and collections, and the
                // zero value for enums such as the audio and IPv6 statuses. Exceptions of any type
                // not listed here propagate.
                return default;
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to get {valueDescriptor} from NVR . Error: {e.Message}");
                return default;
            }
        }
    }
}
