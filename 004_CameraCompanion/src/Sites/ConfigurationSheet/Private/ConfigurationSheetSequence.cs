/*
 * Gathers what one camera's configuration sheet row needs: selected device parameters, recording
 * and storage configuration, an NVR entry, a small snapshot, audio status and remote-access
 * status. GetCameraConfigurationDataAsync is the entry point; it runs the queries through
 * TryGetCameraConfigurationDataAsync and, when contact, credentials, a Vapix call or a repairable
 * configuration fails, returns a row with a matching status and empty data instead of throwing.
 * Both paths end in BuildCameraConfigurationData, which derives general data, the continuous and
 * motion record configurations, the storage they use, a storage status and an SD slot count.
 * Storage lookup failures are absorbed separately, so they blank storage without failing the whole
 * row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using Axis.Vapix.Parameters;
using Axis.Vapix.Parameters.Properties;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Media.Audio.Configuration;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Acap;
using CameraCompanion.Sites.Access.User;
using NameValueCollection = System.Collections.Specialized.NameValueCollection;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class ConfigurationSheetSequence : IConfigurationSheetSequence
    {
        /// <summary>
        /// Compared exactly and case-sensitively against the boot protocol value, so any other
        /// value, or a missing one, means DHCP is off.
        /// </summary>
        private const string Dhcp = "dhcp";
        /// <summary>
        /// Base parameters for every request; GetGeneralCameraData reads the boot protocol, product
        /// short name and firmware version from the response.
        /// </summary>
        private static readonly List<string> CameraParameters = new List<string>
        {
            Network.BootProto,
            Brand.ProdShortName,
            Firmware.Version,
            Image.I(0).Resolution
        };

        /// <summary>
        /// Fixed size passed to every snapshot request.
        /// </summary>
        private readonly Resolution snapshotResolution = new Resolution(320, 240);

        private readonly IDeviceParamClient paramClient;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IStorageConfigurationService storageConfigurationService;
        private readonly ICameraSnapshotService cameraSnapshotService;
        private readonly IAudioConfigurationService audioConfigurationService;
        private readonly IAcapStatusService acapStatusService;
        private readonly IAcapConnectionService acapConnectionService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly ICurrentUserService currentUserService;
        private readonly ICameraConverter cameraConverter;
        private readonly INvrInfoCache nvrInfoCache;
        private readonly IVapixParametersParser vapixParametersParser;

        public ConfigurationSheetSequence(IDeviceParamClient paramClient,
            IRecordConfigurationService recordConfigurationService,
            IStorageConfigurationService storageConfigurationService,
            ICameraSnapshotService cameraSnapshotService,
            IAudioConfigurationService audioConfigurationService,
            IAcapStatusService acapStatusService,
            IAcapConnectionService acapConnectionService,
            IRemoteAccessInformationService remoteAccessInformationService,
            ICurrentUserService currentUserService,
            ICameraConverter cameraConverter,
            INvrInfoCache nvrInfoCache,
            IVapixParametersParser vapixParametersParser)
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
        }

        /// <summary>
        /// Requires a camera. Each of the four handled exception types becomes a row with no
        /// parameters, empty record and storage lists, no snapshot, Unknown audio and NoContact
        /// remote access, while the remote-address flag is still queried; cancellation and any
        /// other exception propagate to the caller.
        /// </summary>
        public async Task<CameraConfigurationData> GetCameraConfigurationDataAsync(Camera camera, CancellationToken ct)
        {
            camera.RequiresNotNull(nameof(camera));
            Log.Info("Start getting camera configuration data from camera: {0}", camera);
            try
            {
                return await TryGetCameraConfigurationDataAsync(camera, ct);
            }
            catch (NoContactException e)
            {
                Log.Warn($"Unable to contact camera when saving configuration sheet: {camera} {e}");
                // Empty lists, not null, are passed because the continuous and motion lookups call
                // FirstOrDefault on the record list without a null check.
                return BuildCameraConfigurationData(camera, ConfigurationStatus.NoContact, null, new List<CameraRecordConfiguration>(),
                    new List<StorageConfiguration>(), null, CameraAudioStatus.Unknown, AcapStatus.NoContact, remoteAccessInformationService.IsRemote(camera));
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn($"Invalid credentials for camera when saving configuration sheet: {camera}, {e}");
                return BuildCameraConfigurationData(camera, ConfigurationStatus.InvalidCredentials, null, new List<CameraRecordConfiguration>(),
                    new List<StorageConfiguration>(), null, CameraAudioStatus.Unknown, AcapStatus.NoContact, remoteAccessInformationService.IsRemote(camera));
            }
            catch (VapixException e)
            {
                Log.Warn($"Vapix exception from camera when saving configuration sheet: {camera}, {e}");
                return BuildCameraConfigurationData(camera, ConfigurationStatus.Error, null, new List<CameraRecordConfiguration>(),
                    new List<StorageConfiguration>(), null, CameraAudioStatus.Unknown, AcapStatus.NoContact, remoteAccessInformationService.IsRemote(camera));
            }
            catch (RepairableConfigurationException e)
            {
                Log.Warn($"Stream profile(s) is missing on camera {camera} {e}");
                return BuildCameraConfigurationData(camera, ConfigurationStatus.ConfigurationError, null, new List<CameraRecordConfiguration>(),
                    new List<StorageConfiguration>(), null, CameraAudioStatus.Unknown, AcapStatus.NoContact, remoteAccessInformationService.IsRemote(camera));
            }
        }

        /// <summary>
        /// Runs the queries one after another, each awaited before the next; any exception except a
        /// storage lookup failure ends the whole call and is mapped by the caller.
        /// </summary>
        private async Task<CameraConfigurationData> TryGetCameraConfigurationDataAsync(Camera camera, CancellationToken ct)
        {
            // Distinct drops names shared between the base list and the detection lists, so each
            // parameter is requested once.
            var cameraParameters =
                CameraParameters.Concat(vapixParametersParser.IsMultipleViewDeviceRequestParameters)
                    .Concat(vapixParametersParser.IsMultiplePortDeviceRequestParameters)
                    .Distinct();
            var parameterData = await paramClient.GetParametersAsync(camera.Device, cameraParameters.ToList(), ct);
            var isMultipleViewDevice = vapixParametersParser.IsMultipleViewDevice(parameterData);
            // Port detection takes the view result as input, so the view check must run first.
            var isMultiplePortDevice = vapixParametersParser.IsMultiplePortDevice(parameterData, isMultipleViewDevice);

            var vapixCamera = cameraConverter.ToVapixCamera(camera, isMultiplePortDevice, isMultipleViewDevice);

            // The admin check comes after the parameter read, so a non-admin still contacts the
            // camera once; throwing InvalidCredentialsException makes the caller report
            // InvalidCredentials.
            if (currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
            {
                throw new InvalidCredentialsException("Can not get recording configuration when not logged in as admin.");
            }

            var recordConfig = await recordConfigurationService.GetCameraRecordConfigurationAsync(vapixCamera, ct);
            // Storage errors come back as null rather than an exception, so the row stays Ok, and
            // BuildCameraConfigurationData substitutes a StorageErrorConfiguration when a record
            // configuration exists.
            var storageConfig = await GetStorageConfigurationsAsync(camera, ct);
            // Looked up by serial number, and this call is not given the cancellation token.
            var nvrNetworkShare = await nvrInfoCache.GetNvrInfoByCameraSerialAsync(camera.SerialNumber);
            var stream = await cameraSnapshotService.GetSnapshotAsync(cameraConverter.ToVapixVideoSource(camera), ct, snapshotResolution);
            var audioStatus = await audioConfigurationService.GetAudioStatusAsync(camera.Id, ct);
            var remoteAccessStatus = await GetRemoteAccessStatusAsync(camera.Device, ct);
            Log.Info("Finished getting camera configuration data from camera: {0}", camera);

            // Only the success path passes parameters and NVR information; the failure rows leave
            // both null.
            return BuildCameraConfigurationData(camera, ConfigurationStatus.Ok, parameterData, recordConfig, storageConfig, stream, audioStatus,
                remoteAccessStatus, remoteAccessInformationService.IsRemote(camera), nvrNetworkShare);
        }

        /// <summary>
        /// Returns null, not an empty list, on storage or Vapix errors; downstream code handles
        /// null with ?. so it yields zero SD slots and a StorageErrorConfiguration.
        /// </summary>
        private async Task<IList<StorageConfiguration>> GetStorageConfigurationsAsync(Camera camera, CancellationToken ct)
        {
            try
            {
                return await storageConfigurationService.RetrieveStorageConfigurationsAsync(camera, ct);
            }
            catch (StorageConfigurationException e)
            {
                Log.Warn("Failed to retrieve camera storage configuration when saving configuration sheet: {0}, {1}", camera, e);
                return null;
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to retrieve camera storage configuration when saving configuration sheet: {0}, {1}", camera, e);
                return null;
            }
        }

        /// <summary>
        /// Running alone is not accepted: a failed connectivity test downgrades it to
        /// NoConnectivity, and any other status is returned without a test.
        /// </summary>
        private async Task<AcapStatus> GetRemoteAccessStatusAsync(Devices.Device device, CancellationToken ct)
        {
            var status = await acapStatusService.GetStatusAsync(device, ct);

            if (status == AcapStatus.Running)
            {
                if (!await acapConnectionService.TestConnectivityAsync(device, ct))
                {
                    status = AcapStatus.NoConnectivity;
                }
            }
            return status;
        }

        /// <summary>
        /// Steps must run in this order: storage depends on the two record configurations, the
        /// status on storage, and the slot count on the status.
        /// </summary>
        private static CameraConfigurationData BuildCameraConfigurationData(Camera camera, ConfigurationStatus status,
            NameValueCollection parameters,
            IEnumerable<CameraRecordConfiguration> recordConfigurations, IEnumerable<StorageConfiguration> storageConfigurations,
            Stream snapshotStream, CameraAudioStatus audioStatus, AcapStatus remoteAccessStatus, bool isRemoteAddress,
            NvrInfoBase nvrInfo = null)
        {
            var general = GetGeneralCameraData(parameters, audioStatus, remoteAccessStatus, isRemoteAddress);
            var continuous = GetContinuousRecordConfiguration(recordConfigurations);
            var motion = GetMotionRecordConfiguration(recordConfigurations);
            var storage = GetStorageConfiguration(storageConfigurations, continuous, motion);
            var sheetStorageStatus = GetStorageStatus(storage);
            var noOfSDSlotsOnDevice = GetNumberOfSDSlotsOnDevice(storageConfigurations, sheetStorageStatus);

            return new CameraConfigurationData(camera, general, continuous, motion, status, storage, sheetStorageStatus, noOfSDSlotsOnDevice,
                snapshotStream, nvrInfo);
        }

        /// <summary>
        /// Counts SD-card entries in the whole list, not only the disk in use, but only when some
        /// storage is in use; for example, NoStorage with two SD cards gives 0, and a null list
        /// also gives 0.
        /// </summary>
        private static int GetNumberOfSDSlotsOnDevice(IEnumerable<StorageConfiguration> storageConfigurations, StorageStatus storageStatus)
        {
            var noOfSlots = 0;
            if (storageStatus != StorageStatus.NoStorage)
            {
                noOfSlots = storageConfigurations?.Count(s => s.IsSDCard) ?? 0;
            }
            return noOfSlots;
        }

        private static CameraGeneralData GetGeneralCameraData(NameValueCollection parameters, CameraAudioStatus audioStatus,
            AcapStatus remoteAccessStatus, bool isRemoteAddress)
        {
            // Every failure row reaches this branch and gets DHCP off with an empty model and
            // firmware.
            if (parameters == null)
            {
                return new CameraGeneralData(false, string.Empty, string.Empty, audioStatus, remoteAccessStatus, isRemoteAddress);
            }
            // A missing key reads as null from NameValueCollection, so a missing boot protocol
            // also gives DHCP off.
            return new CameraGeneralData(parameters[Network.BootProto] == Dhcp, parameters[Brand.ProdShortName],
                parameters[Firmware.Version], audioStatus, remoteAccessStatus, isRemoteAddress);
        }

        /// <summary>
        /// Returns null when no continuous entry exists; the list itself must not be null.
        /// </summary>
        private static CameraRecordConfiguration GetContinuousRecordConfiguration(IEnumerable<CameraRecordConfiguration> recordConfigurations) =>
            recordConfigurations.FirstOrDefault(c => c.RecordingType == RecordingType.Continuous);

        /// <summary>
        /// Motion and custom types both match, and the first match in list order wins.
        /// </summary>
        private static CameraRecordConfiguration GetMotionRecordConfiguration(IEnumerable<CameraRecordConfiguration> recordConfigurations) =>
            recordConfigurations.FirstOrDefault(c => c.RecordingType.IsMotionOrCustomType());

        private static StorageConfiguration GetStorageConfiguration(IEnumerable<StorageConfiguration> storageConfigurations,
            CameraRecordConfiguration continuous, CameraRecordConfiguration motion)
        {
            // Continuous recording's storage takes precedence; for example, continuous on disk A
            // and motion on disk B reports disk A.
            var recordConfig = continuous ?? motion;
            if (recordConfig == null)
            {
                return null;
            }
            // A storage id with no matching disk, or a null storage list, gives a
            // StorageErrorConfiguration rather than null, so the status is computed from it
            // instead of falling back to NoStorage.
            var storageConfig = storageConfigurations?.FirstOrDefault(storage => storage.DiskId == recordConfig.StorageId) ??
                                new StorageErrorConfiguration();

            return storageConfig;
        }

        private static StorageStatus GetStorageStatus(StorageConfiguration configuration)
        {
            var storageStatus = StorageStatus.NoStorage;
            if (configuration != null)
            {
                // A disk is OK only when it is available, not full, not locked and not read-only.
                // Any OK disk that is not a network share is reported as SDCardOk, and
                // configuration.Disk must be non-null here.
                if (configuration.Disk.Status == DiskStatus.Available && !configuration.Disk.IsDiskFull &&
                    !configuration.Disk.IsDiskLocked && !configuration.Disk.IsDiskReadOnly)
                {
                    storageStatus = configuration.IsNetworkShare ? StorageStatus.NetworkShareOk : StorageStatus.SDCardOk;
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
