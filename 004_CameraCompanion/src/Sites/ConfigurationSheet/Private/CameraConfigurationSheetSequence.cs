/*
 * Collects everything a configuration sheet needs from one camera: device parameters, recording
 * and storage setup, a small snapshot image, audio, the remote-access add-on's status, IPv6
 * status, the camera's clock and the NVR share info. GetConfigurationDataAsync runs
 * TryGetCameraConfigurationDataAsync, which queries the services one after another and passes the
 * results to BuildCameraConfigurationData. If contact, credential, VAPIX or repairable
 * configuration errors are thrown, the public method builds the same data type instead, with a
 * matching status and mostly empty inputs. BuildCameraConfigurationData picks the continuous and
 * motion recordings, finds the storage they use, classifies it and counts SD slots. Instances hold
 * only readonly injected services and a fixed resolution, so calls share no mutable state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.DateAndTime;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Media.Audio.Configuration;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Installation.Acap;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class CameraConfigurationSheetSequence : ICameraConfigurationSheetSequence
    {
        /// <summary>
        /// Compared exactly and case-sensitively with the BootProto value in GetGeneralCameraData.
        /// Any other value, including null for a missing parameter, gives isDhcp false.
        /// </summary>
        private const string Dhcp = "dhcp";

        /// <summary>
        /// Parameter names fetched in a single request. Only BootProto, ProdShortName and
        /// Firmware.Version are read in this class; the whole returned collection also goes to
        /// vapixParametersParser for the view and port checks. The static list is shared by all
        /// instances and is never modified here.
        /// </summary>
        private static readonly List<string> RequestParameters = new List<string>
        {
            Parameters.Network.BootProto,
            Parameters.Brand.ProdShortName,
            Parameters.Properties.Image.I(0).Resolution,
            Parameters.Properties.Firmware.Version,
            Parameters.ImageSource.I(0).CameraTiltOrientation,
            Parameters.Image.I_All.Enabled,
            Parameters.Properties.Image.NbrOfViews,
            Parameters.ImageSource.NbrOfSources,
            Parameters.Brand.ProdType,
            Parameters.Properties.VideoOutputControl.OutputType,
            Parameters.Properties.VideoOutputControl.VideoOutputControl
        };

        private readonly IDeviceParamClient paramClient;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IStorageConfigurationService storageConfigurationService;
        private readonly ICameraSnapshotService cameraSnapshotService;
        private readonly IAudioConfigurationService audioConfigurationService;
        private readonly IAcapStatusService acapStatusService;
        private readonly IAcapConnectionService acapConnectionService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly ICurrentUserService currentUserService;
        private readonly IToVapixDeviceConverter cameraConverter;
        private readonly INvrInfoCache nvrInfoCache;
        private readonly IVapixParametersParser vapixParametersParser;
        private readonly IIpAddressDeviceClient ipAddressDeviceClient;
        private readonly IDateClient dateClient;

        /// <summary>
        /// Size passed to GetSnapshotAsync, keeping the image stored in the sheet small.
        /// </summary>
        private readonly Resolution snapshotResolution = new Resolution(320, 240);

        /// <summary>
        /// Stores the dependencies as given; none of them is null-checked here.
        /// </summary>
        public CameraConfigurationSheetSequence(IDeviceParamClient paramClient,
            IRecordConfigurationService recordConfigurationService,
            IStorageConfigurationService storageConfigurationService,
            ICameraSnapshotService cameraSnapshotService,
            IAudioConfigurationService audioConfigurationService,
            IAcapStatusService acapStatusService,
            IAcapConnectionService acapConnectionService,
            IRemoteAccessInformationService remoteAccessInformationService,
            ICurrentUserService currentUserService,
            IToVapixDeviceConverter cameraConverter,
            INvrInfoCache nvrInfoCache,
            IVapixParametersParser vapixParametersParser,
            IIpAddressDeviceClient ipAddressDeviceClient,
            IDateClient dateClient)
        {
            this.paramClient = paramClient;
            this.recordConfigurationService = recordConfigurationService;
            this.storageConfigurationService = storageConfigurationService;
            this.cameraSnapshotService = cameraSnapshotService;
            this.audioConfigurationService = audioConfigurationService;
            this.acapStatusService = acapStatusService;
            this.acapConnectionService = acapConnectionService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.currentUserService = currentUserService;
            this.cameraConverter = cameraConverter;
            this.nvrInfoCache = nvrInfoCache;
            this.vapixParametersParser = vapixParametersParser;
            this.ipAddressDeviceClient = ipAddressDeviceClient;
            this.dateClient = dateClient;
        }

        /// <summary>
        /// The four caught exception types never escape this method and become a
        /// ConfigurationStatus instead. Any other exception, including cancellation, propagates.
        /// Exceptions thrown by the NVR cache or IsRemoteAsync on the fallback path also propagate.
        /// </summary>
        public async Task<CameraConfigurationData> GetConfigurationDataAsync(Camera camera, CancellationToken ct)
        {
            // Runs before logging so a null camera fails fast instead of being formatted into the
            // log message.
            camera.RequiresNotNull(nameof(camera));
            Log.Info("Start getting camera configuration data from camera: {0}", camera);

            CameraConfigurationData configurationData;
            ConfigurationStatus status;

            try
            {
                configurationData = await TryGetCameraConfigurationDataAsync(camera, ct);
                return configurationData;
            }
            catch (NoContactException e)
            {
                Log.Warn($"Unable to contact camera when saving configuration sheet: {camera} {e}");
                status = ConfigurationStatus.NoContact;
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn($"Invalid credentials for camera when saving configuration sheet: {camera}, {e}");
                status = ConfigurationStatus.InvalidCredentials;
            }
            catch (VapixException e)
            {
                Log.Warn($"Vapix exception from camera when saving configuration sheet: {camera}, {e}");
                status = ConfigurationStatus.Error;
            }
            catch (RepairableConfigurationException e)
            {
                Log.Warn($"Stream profile(s) is missing on camera {camera} {e}");
                status = ConfigurationStatus.ConfigurationError;
            }

            // Queried again because the value read inside TryGetCameraConfigurationDataAsync is
            // lost when it throws. With null parameters, GetGeneralCameraData returns isDhcp false
            // and empty product and firmware strings. An empty record list leaves no storage
            // configuration, which gives NoStorage and zero SD slots. Remote access is reported as
            // NoContact whatever the actual failure was.
            var nvrNetworkShare = await nvrInfoCache.GetNvrInfoByCameraSerialAsync(camera.SerialNumber);

            //If camera configuration data could not be obtained only persist basic data
            configurationData = BuildCameraConfigurationData(camera,
                status,
                null,
                new List<CameraRecordConfiguration>(),
                new List<StorageConfiguration>(),
                null,
                CameraAudioStatus.Unknown,
                AcapStatus.NoContact,
                await remoteAccessInformationService.IsRemoteAsync(camera),
                nvrNetworkShare,
                Ipv6Status.Unknown,
                null);

            return configurationData;
        }

        /// <summary>
        /// The device conversion, date and parameter requests run before the admin check, so a
        /// contact or VAPIX failure there is reported ahead of a credentials problem. The remaining
        /// calls run only for administrators.
        /// </summary>
        private async Task<CameraConfigurationData> TryGetCameraConfigurationDataAsync(Camera camera,
            CancellationToken ct)
        {
            var vapixDevice = await cameraConverter.ToVapixDeviceAsync(camera);
            var dateTime = await dateClient.GetDateAndTimeAsync(vapixDevice, ct);
            var parameterData = await paramClient.GetParametersAsync(camera.Device, RequestParameters, ct);

            // These two flags choose the VAPIX camera form that is used for the recording lookup
            // below.
            var isMultipleViewDevice = vapixParametersParser.IsMultipleViewDevice(parameterData);
            var isMultiplePortDevice = vapixParametersParser.IsMultiplePortDevice(parameterData);

            var vapixCamera = await cameraConverter.ToVapixCameraAsync(camera, isMultiplePortDevice, isMultipleViewDevice);

            // A non-admin user gets InvalidCredentialsException, which GetConfigurationDataAsync
            // maps to ConfigurationStatus.InvalidCredentials even though the camera itself
            // answered.
            if (currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
            {
                throw new InvalidCredentialsException("Can not get recording configuration when not logged in as admin.");
            }

            var recordConfig = await recordConfigurationService.GetCameraRecordConfigurationAsync(vapixCamera, ct);

            // Storage failures are absorbed there and yield null, so a storage problem does not
            // discard the rest of the data.
            var storageConfig = await GetStorageConfigurationsAsync(camera, ct);

            var nvrNetworkShare = await nvrInfoCache.GetNvrInfoByCameraSerialAsync(camera.SerialNumber);

            var ipv6Status = await ipAddressDeviceClient.GetIpv6StatusAsync(camera.Device);

            var vapixVideoSource = await cameraConverter.ToVapixVideoSourceAsync(camera);

            // The stream is not disposed here; it is passed on into the returned
            // CameraConfigurationData.
            var snapshotStream = await cameraSnapshotService.GetSnapshotAsync(vapixVideoSource,
                ct,
                snapshotResolution);

            var audioStatus = await audioConfigurationService.GetAudioStatusAsync(camera.Id, ct);

            var remoteAccessStatus = await GetRemoteAccessStatusAsync(camera.Device, ct);

            Log.Info("Finished getting camera configuration data from camera: {0}", camera);

            // IsRemoteAsync is awaited while the argument list is evaluated, so it finishes before
            // BuildCameraConfigurationData runs.
            return BuildCameraConfigurationData(camera,
                ConfigurationStatus.Ok,
                parameterData,
                recordConfig,
                storageConfig,
                snapshotStream,
                audioStatus,
                remoteAccessStatus,
                await remoteAccessInformationService.IsRemoteAsync(camera),
                nvrNetworkShare,
                ipv6Status,
                dateTime);
        }

        /// <summary>
        /// Returns null on StorageConfigurationException or VapixException; other exceptions
        /// propagate to the caller. A null result reaches GetStorageConfiguration, where it leads
        /// to a StorageErrorConfiguration whenever a recording exists.
        /// </summary>
        private async Task<IList<StorageConfiguration>> GetStorageConfigurationsAsync(Camera camera, CancellationToken ct)
        {
            IList<StorageConfiguration> storageConfig;
            try
            {
                storageConfig = await storageConfigurationService.RetrieveStorageConfigurationsAsync(camera, ct);
            }
            catch (StorageConfigurationException e)
            {
                Log.Warn("Failed to retrieve camera storage configuration when saving configuration sheet: {0}, {1}",
                    camera, e);
                storageConfig = null;
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to retrieve camera storage configuration when saving configuration sheet: {0}, {1}",
                    camera, e);
                storageConfig = null;
            }

            return storageConfig;
        }

        /// <summary>
        /// Only a Running status triggers a connectivity test, and a failed test downgrades it to
        /// NoConnectivity. Every other status is returned unchanged without a test.
        /// </summary>
        private async Task<AcapStatus> GetRemoteAccessStatusAsync(Device device, CancellationToken ct)
        {
            var acapStatus = await acapStatusService.GetStatusAsync(device, ct);

            if (acapStatus == AcapStatus.Running)
            {
                var canTestConnectivity = await acapConnectionService.TestConnectivityAsync(device, ct);

                if (canTestConnectivity == false)
                {
                    acapStatus = AcapStatus.NoConnectivity;
                }
            }

            return acapStatus;
        }

        /// <summary>
        /// The order matters: storage selection needs the continuous and motion recordings, the
        /// storage status needs the chosen storage, and the SD slot count needs that status.
        /// </summary>
        private static CameraConfigurationData BuildCameraConfigurationData(Camera camera,
            ConfigurationStatus status,
            NameValueCollection parameters,
            IEnumerable<CameraRecordConfiguration> recordConfigurations,
            IEnumerable<StorageConfiguration> storageConfigurations,
            Stream snapshotStream,
            CameraAudioStatus audioStatus,
            AcapStatus remoteAccessStatus,
            bool isRemoteAddress,
            NvrInfoBase nvrInfo,
            Ipv6Status ipv6Status,
            DateTime? dateTime)
        {
            var generalData = GetGeneralCameraData(parameters, audioStatus, remoteAccessStatus, isRemoteAddress, ipv6Status, dateTime);

            var continuous = GetContinuousRecordConfiguration(recordConfigurations);
            var motion = GetMotionRecordConfiguration(recordConfigurations);

            var storageConfig = GetStorageConfiguration(storageConfigurations, continuous, motion);

            var storageStatus = GetStorageStatus(storageConfig);

            var numberOfSDSlots = GetNumberOfSDSlotsOnDevice(storageConfigurations, storageStatus);

            return new CameraConfigurationData(camera, generalData, continuous, motion, status, storageConfig,
                storageStatus, numberOfSDSlots, snapshotStream, nvrInfo);
        }

        /// <summary>
        /// Counts SD-card entries across all reported storage, not only the disk chosen for
        /// recording, but only when some storage was chosen. For example, two SD cards plus a share
        /// with status SDCardError gives 2, while NoStorage gives 0. A null list also gives 0.
        /// </summary>
        private static int GetNumberOfSDSlotsOnDevice(IEnumerable<StorageConfiguration> storageConfigurations, StorageStatus storageStatus)
        {            
            var numberOfSdSlots = 0;
            if (storageStatus != StorageStatus.NoStorage)
                numberOfSdSlots = storageConfigurations?.Count(s => s.IsSDCard) ?? 0;
            return numberOfSdSlots;
        }

        private static CameraGeneralData GetGeneralCameraData(NameValueCollection parameters,
            CameraAudioStatus audioStatus,
            AcapStatus remoteAccessStatus,
            bool isRemoteAddress,
            Ipv6Status ipv6Status,
            DateTime? dateTime)
        {
            // A null collection occurs only on the fallback path, where no parameters were read.
            if (parameters is null)
            {
                return new CameraGeneralData(
                    false,
                    string.Empty,
                    string.Empty,
                    audioStatus,
                    remoteAccessStatus,
                    isRemoteAddress,
                    ipv6Status,
                    dateTime);
            }
            else
            {
                // The NameValueCollection indexer returns null for a missing key, so on this path
                // the product name and firmware can be null, unlike the empty strings used above.
                return new CameraGeneralData(
                    isDhcp: parameters[Parameters.Network.BootProto] == Dhcp,
                    productName: parameters[Parameters.Brand.ProdShortName],
                    firmwareVersion: parameters[Parameters.Properties.Firmware.Version],
                    audioStatus: audioStatus,
                    remoteAccessStatus: remoteAccessStatus,
                    isRemoteAddress: isRemoteAddress,
                    ipv6Status,
                    dateTime);
            }
        }

        /// <summary>
        /// Returns the first Continuous entry, or null if there is none.
        /// </summary>
        private static CameraRecordConfiguration GetContinuousRecordConfiguration(
            IEnumerable<CameraRecordConfiguration> recordConfigurations)
        {
            return recordConfigurations.FirstOrDefault(c => c.RecordingType == RecordingType.Continuous);
        }

        /// <summary>
        /// If several entries are motion or custom types, the first one in enumeration order is
        /// used.
        /// </summary>
        private static CameraRecordConfiguration GetMotionRecordConfiguration(
            IEnumerable<CameraRecordConfiguration> recordConfigurations)
        {
            return recordConfigurations.FirstOrDefault(c => c.RecordingType.IsMotionOrCustomType());
        }

        private static StorageConfiguration GetStorageConfiguration(
            IEnumerable<StorageConfiguration> storageConfigurations,
            CameraRecordConfiguration continuous,
            CameraRecordConfiguration motion)
        {
            // Continuous takes precedence: when both recordings exist, the storage is found by the
            // continuous recording's StorageId.
            var recordConfig = continuous ?? motion;

            // No recording of either kind means no storage is in use, which GetStorageStatus
            // reports as NoStorage.
            if (recordConfig == null)
            {
                return null;
            }

            // Matches a disk by its DiskId against the recording's StorageId. If there is no match
            // or the list is null, the result is StorageErrorConfiguration, so a recording that
            // points at an unreported disk is not treated as having no storage.
            var config = storageConfigurations?.FirstOrDefault(storage => storage.DiskId == recordConfig.StorageId);
            if (config == null)
                config = new StorageErrorConfiguration();

            return config;
        }

        /// <summary>
        /// Maps the chosen storage to one status; a null configuration stays NoStorage. For
        /// example, an SD card that is Available but full gives SDCardError, and an unhealthy disk
        /// that is neither an SD card nor a share gives Unknown.
        /// </summary>
        private static StorageStatus GetStorageStatus(StorageConfiguration configuration)
        {
            var storageStatus = StorageStatus.NoStorage;

            if (configuration != null)
            {
                // A disk counts as usable only if it is Available and is not full, locked or
                // read-only. Disk is read without a null check.
                if (configuration.Disk.Status == DiskStatus.Available
                    && configuration.Disk.IsDiskFull == false
                    && configuration.Disk.IsDiskLocked == false
                    && configuration.Disk.IsDiskReadOnly == false)
                {
                    // Any usable disk that is not a network share is reported as SDCard, whatever
                    // kind of disk it is.
                    storageStatus = configuration.IsNetworkShare ? StorageStatus.NetworkShare : StorageStatus.SDCard;
                }
                else if (configuration.IsSDCard)
                {
                    storageStatus = StorageStatus.SDCardError;
                }
                else if (configuration.IsNetworkShare)
                {
                    storageStatus = StorageStatus.NetworkShareError;
                }
                else
                {
                    storageStatus = StorageStatus.Unknown;
                }
            }

            return storageStatus;
        }
    }
}
