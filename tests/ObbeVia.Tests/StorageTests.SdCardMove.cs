using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using Axis.Vapix.ActionRules;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.Applications;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Disks;
using Axis.Vapix.Nvr.Event;
using Axis.Vapix.Nvr.ExternalDevice;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Param;
using Axis.Vapix.Recordings;
using Axis.Vapix.Recordings.RecordingGroups;
using Axis.Vapix.Recordings.Storage;
using Axis.Vapix.Shares;
using Axis.Vapix.Simulation;
using Axis.Vapix.StreamProfiles;
using Axis.Vapix.Users;
using Axis.Vapix.ZipStream;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus.Private;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Cameras.Status.Private;
using CameraCompanion.Common.Service.Cache.Private;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.CacheService.Private;
using CameraCompanion.Configuration.Caching.Nvr.Private;
using CameraCompanion.Configuration.Caching.Private;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations.Private;
using CameraCompanion.Configuration.Private;
using CameraCompanion.Configuration.Validators.Private;
using CameraCompanion.Configuration.Validators.Private.Notification;
using CameraCompanion.Configuration.Validators.Private.Plugins;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules.Private;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.Applications.Private.Characteristics;
using CameraCompanion.Devices.Applications.Vmd4;
using CameraCompanion.Devices.Attributes.Private;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Cache.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Firmware.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Parameters.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Refresh.Private;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.Disks.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Events.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Private;
using CameraCompanion.Devices.Storage.Nvr.Private;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.Devices.Storage.Private.Configuration;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption;
using CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage;
using CameraCompanion.Devices.Storage.Private.StorageResolver;
using CameraCompanion.Devices.Storage.SDCard.Private;
using CameraCompanion.Devices.TimeSettings.Private;
using CameraCompanion.Devices.TimeSettings.Private.Ntp;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Private;
using CameraCompanion.Media.StreamProfiles.Resolutions.Private;
using CameraCompanion.Metadata.Nvr.RecordingStatus.Private;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Recordings.ActionRules.Private;
using CameraCompanion.Recordings.Cache.Private;
using CameraCompanion.Recordings.Info.Private;
using CameraCompanion.Recordings.MotionDetection.Private;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd4;
using CameraCompanion.Recordings.Private;
using CameraCompanion.Recordings.RecordedVideoProvider.Private;
using CameraCompanion.Recordings.RecordingGroups.Private;
using CameraCompanion.Recordings.Schedules.Cache.Private;
using CameraCompanion.Recordings.Schedules.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.SetupWizard.Private;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.InternetSites.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Sites.Private.NorraRia;
using CameraCompanion.Wrappers.Vapix.ActionRules.Private;
using CameraCompanion.Wrappers.Vapix.Application.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.RecordingGroups.Private;
using CameraCompanion.Wrappers.Vapix.StreamProfiles.Private;
using CameraCompanion.Wrappers.Vapix.Users.Private;
using Common.FeatureToggling.Private;
using Common.Mediating.Private;
using Common.Net;
using Common.Settings;
using Xunit;
using NvrEventsEnabledClientWrapper = CameraCompanion.Wrappers.Vapix.Nvr.Event.Private.NvrEventsEnabledClientWrapper;
using NvrSystemService = CameraCompanion.Devices.Nvr.System.Private.NvrSystemService;
using RecorderInfoWrapper = CameraCompanion.Wrappers.Vapix.Nvr.Info.Private.NvrInfoClientWrapper;

namespace ObbeVia.Tests
{
    /// <summary>
    /// Storage dialog: a camera the wizard put on recorder ACCC8E000098 is moved to its SD card through the SD card
    /// panel, as its OK button runs it; the card the seed gives it is not EXT4. The program starts again between the two.
    /// </summary>
    public class StorageSdCardMoveTests
    {
        private const string Door = "ACCC8E000011";
        private const string Recorder = "ACCC8E000098";
        private readonly Dictionary<object, object> stored = new Dictionary<object, object>();

        /// <summary>
        /// The card is formatted to EXT4 (the user confirmed the format warning) and mounted, the camera's validation finds no storage
        /// error and it records to SD_DISK; a second move, now that the card is EXT4, asks nothing and keeps what was recorded.
        /// </summary>
        [Fact]
        public async Task MovingTheCameraFromTheRecorderToItsSdCard_FormatsTheCardOnce_AndTheCameraRecordsThereWithoutError()
        {
            SimulatedDevices.Reset();
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            stored[admin] = "root";
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var modes = new SecurityModeInfo(80, 443, SecurityModePolicies.Http);
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo(Door, "127.0.0.11", modes));
            var recorderInfo = new DeviceConnectionInfo(Recorder, "127.0.0.18", modes);
            connections.AddOrUpdate(recorderInfo);
            var changes = new DeviceCollectionChangeMediator();
            var credentials = new NetworkCredentialsService(users, passwords);
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            var cameras = new CameraService(list, new CameraListComposer(null, credentials, null), Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            cameras.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, Door, 0) });
            var camera = cameras.Cameras.Single();
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session);
            recorders.AddOrUpdate(new[] { new NonCameraDevice("Recorder", recorderInfo, ProductType.PritaRo) });
            var devices = new DeviceFactory(connections, credentials, null, (s, c) => new Device(s, c));
            var connectionInfo = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            TaskCache<string, T> Tasks<T>() => new TaskCache<string, T>(new Common.SystemServices.TimeSource());
            var info = new DeviceInfoCache(new DeviceInfoParser(new VapixParametersParser(In(new ConfigureHdmiSetting()))), Tasks<DeviceInfo>());
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => connectionInfo), info, In(new UseHttpSetting()));
            var param = new ParamClientWrapper(new ParamClient(), converter);
            var basicInfo = new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter);
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), param, new InfoClient(), basicInfo), converter);
            var productTypes = new ProductTypeService(session, recorders, info);
            var vmd = new VmdSupportService(In(new MinAcapVmd2()), In(new MinAcapVmd3()), In(new MinAcapVmd4()));
            var attributes = new DeviceAttributesStore(null, new StaticDeviceInfoCacheRetriever(param, new DeviceCapabilitiesParser(vmd)), devices, new NvrAttributeRetriever(apis), productTypes);
            var disks = new DiskClientWrapper(new DiskClient(), param, converter, null, attributes, apis, productTypes);

            // The site's caches, refreshed as a log-in and a configuration's refresh step do.
            var nvrs = new NvrService(recorders, devices, session, connections);
            var locker = new DeviceSerialLocker();
            var recorderStorage = new NvrStorageService(new StorageClient(), converter, apis, new ExternalDeviceClientV2());
            var capabilities = new DeviceCapabilitiesCache(new DeviceCapabilitiesParser(vmd), Tasks<DeviceCapabilities>());
            var diskCache = new DiskCapabilitiesCache(disks, Tasks<DiskCapabilitiesInfo>(), users, cameras);
            var ruleClient = new ActionRuleClientWrapper(new ActionRuleClient(), converter);
            var ruleCache = new ActionRuleCache(ruleClient, Tasks<IReadOnlyCollection<ActionRule>>(), users, cameras);
            var recorderRuleCache = new NvrActionRuleCache(ruleClient, nvrs, locker, new OngoingTaskCache<string>());
            var profileClient = new StreamProfileClientWrapper(new StreamProfileClient(), converter);
            var recorderProfiles = new NvrStreamProfilesCache(profileClient, nvrs, locker, new OngoingTaskCache<string>());
            var errors = new CameraErrorService(null);
            var reported = new List<CameraCompanion.Cameras.ErrorStatus.ICameraError>();
            errors.CameraError.Subscribe(reported.Add);
            var status = new ConfigurationStatusService(errors, cameras, changes);
            // Its connectivity checks on camera errors are not part of this.
            var connectionStatus = new ConnectionStatusService(new MonitoredDevices(), null, changes, new CameraErrorService(null), new ConfigurationJobsTests.NoStreaming());
            var recordings = new RecordingService(connectionStatus, info, new RecordingClient(), converter);
            var recordingStatus = new DeviceRecordingStatusCache(cameras, new OngoingTaskCache<string>(), recordings, disks);
            var recorderDevices = new NvrDevicesCache(nvrs, locker, new OngoingTaskCache<string>(), recorderStorage);
            var recorderCapabilities = new NvrCapabilitiesCache(nvrs, locker, new OngoingTaskCache<string>(),
                new NvrSystemService(apis, new RecorderInfoWrapper(new InfoClient(), converter, apis), basicInfo, disks, converter));
            var recordingGroups = new RecordingGroupCache(nvrs, locker, new OngoingTaskCache<string>(), new RecordingGroupClientWrapper(converter, new RecordingGroupClient()), apis);
            var deviceCaches = new DeviceCacheService(new IDeviceCachePlugin[] { recorderRuleCache, recorderProfiles, recorderDevices, recorderCapabilities, recordingGroups });
            var cameraCaches = new CameraCacheService(cameras, new ICachePlugin[]
            {
                new ParameterCachePlugin(param, cameras, new ICameraParameterCache[0], new IDeviceParameterCache[] { info, capabilities }), diskCache, ruleCache, recordingStatus,
            }, new ConfigurationLocker<Camera>());
            var cacheRefresh = new CacheRefreshService(deviceCaches, cameraCaches, new RemovingCancellationProvider(changes, changes));
            var refresh = new RefreshDeviceOperation(cacheRefresh);
            deviceCaches.Initialize(Recorder);
            cameraCaches.Initialize(cameras.Cameras);
            await cacheRefresh.RefreshCachesAsync(Door);

            // Recording rules, stream profiles and motion detection.
            var provider = new RecordedVideoProviderService(new ConnectSiteService(new DefaultSiteName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null), list, changes, devices);
            var names = new RecordActionRuleNameBuilder(In(new CameraContinuousActionName()), In(new CameraMotionActionName()), In(new CameraContinuousActionRuleName()), In(new CameraMotionActionRuleName()),
                In(new CameraLowQualityActionRuleName()), provider);
            var defaults = new DefaultStreamProfileService(In(new DefaultStreamProfileHighQuality()), In(new DefaultStreamProfileLowQuality()), connections, new TunnelService(connections, cameras));
            var parser = new RecordActionRuleParser(names, defaults);
            var filterer = new ActionRuleFilterer(In(new CameraMotionActionRuleName()), In(new CameraContinuousActionRuleName()), In(new CameraLowQualityActionRuleName()), In(new CameraLedActionRuleName()), names);
            var profiles = new StreamProfileService(connections, new StreamProfileServiceV1(profileClient), new StreamProfileServiceV2(profileClient), profileClient, defaults);
            var resolutions = new ResolutionsService(param, converter);
            var recordRules = new RecordActionRuleService(ruleCache, filterer, nvrs, recorderRuleCache, info, connections);
            var helper = new ActionRuleHelper(resolutions, recordRules);
            var ruleBuilder = new CameraCompanion.Recordings.ActionRules.RecordActionRuleBuilder(names, new RuleConditionExistService(), defaults, In(new DefaultMotionDetectionBufferDurations()));
            var rules = new ActionRuleService(ruleClient, defaults, profiles, In(new CameraLowActionName()), parser, names, filterer, converter, ruleBuilder, helper);
            var applications = new ApplicationClientWrapper(new ApplicationClient(), converter);
            var acaps = new AcapCharacteristicsLookup(param);
            var vmds = new VmdApplicationService(null, null, new Vmd4ApplicationService(applications, new SignInJobTests.ProgramResources(), new Vmd4AcapInfoBuilder(param), acaps, new RecordingsTests.NoDelay()),
                applications, acaps, param);
            var motion = new MotionDetectionService(new MotionDetectionRequestBuilder(), param, In(new CameraMotionDetectionWindowName()), new PredefinedVideoMotionSensitivities(),
                new VideoMotionSensitivityHandler(new PredefinedVideoMotionSensitivities()), In(new CameraExcludeMotionDetectionWindowName()), converter);
            var schedules = new ScheduledRecordingService(ruleBuilder, parser, names, rules, motion, ruleClient, vmds, null, applications, cameras, provider, converter,
                new VmdInstallationService(null, vmds, null, null, rules, names, provider));
            var builder = new StreamProfileBuilderService(new StreamProfileRequestBuilder(), param, defaults, new DesiredResolutionService(), resolutions, profiles, converter);
            var upgrade = new ActionRuleStreamProfileUpgradeService(rules, helper, names, profiles, defaults, ruleBuilder, builder);
            var defaultRecording = new DefaultRecordConfigurationService(schedules, defaults, new SupportedMotionRecordingTypeService(vmd, param, info), In(new DefaultMotionDetectionBufferDurations()), apis);
            var events = new NvrEventConfigurationService(new NvrEventsEnabledClientWrapper(new EventsEnabledClient(), converter), new ExternalDeviceClientV2(), apis, converter);
            var installation = new StreamProfileActionRuleInstallation(upgrade, new ActionRuleInstallation(schedules, rules, defaultRecording, devices, null, apis, converter, helper), defaults, schedules, rules, helper,
                profiles, defaultRecording, converter, new ZipStreamClient(), new FeatureToggleService(), builder, events,
                new DeviceUserAccountService(new UsersClientWrapper(new UsersClient(), converter), new CredentialsVerifier(param, converter), admin, converter), provider, connections);

            // The wizard's install of the camera on the recorder: its storage device there, the recorded video provider, then the recording setup.
            var door = new InstallCamera("Door", new NetworkCredential("root", "pass"), 0, false, false, 1, Door,
                new StreamStorageInfo(devices.Create(Recorder), "Recorder", true, Door, new NetworkCredential("StreamStorage", "Stream-Pass1"), 30, "HDD_DISK"),
                default, "M3106-L Mk II", "10.12.114", await capabilities.GetDeviceCapabilitiesAsync(Door), ProductType.Camera);
            Assert.True(await recorderStorage.CreateStorageDeviceAsync(devices.Create(Recorder), Door, CancellationToken.None));
            provider.AddOrUpdate(Door, Recorder);
            await installation.InstallAsync(new[] { door }, CancellationToken.None);
            await cacheRefresh.RefreshCachesAsync(Recorder);

            // The storage dialog's SD card panel and what its OK button runs.
            // The recorder records to its disk (disk management): its volume caches are not reached.
            var selected = new SelectedStorageService(recordRules, cameras, diskCache, parser, recordingStatus, null, null, new StreamStorageResolver(recorderDevices, null, null,
                new RecordingStatusCache(new RecordingStatusMediator(), cameras, names, new ValidationRequestedMediator(status), ruleCache, changes), provider, recorderCapabilities, recordingGroups,
                new NvrRecordingStorageClientWrapper(new RecordingStorageClient(), converter)));
            var validator = new StorageValidator(selected, diskCache);
            var configuration = new ConfigurationService(status, errors, new ConfigurationLocker<string>(), cameras, changes, changes, new ConfigurationErrorHandler(null, cameras, session, null, null), connectionStatus,
                new ValidatorService(new IConfigurationValidatorPlugin[] { validator }, cameras, errors, status, new ValidationRequestedMediator(status), null), changes, changes, recorders, devices, null);
            var shares = new NetworkShareService(new ShareClient(), converter, null, attributes);
            var storage = new StorageConfigurationService(diskCache, disks, shares, new PrepareStorageService(disks, shares), null, selected);
            var encryption = new SDCardEncryptionActionMediator();
            var records = new RecordConfigurationService(schedules, new RecordScheduleService(ruleClient, new Rfc5545VeventConverter(new Rfc5545DateTimeConverter(), new Rfc5544RecurrenceRuleConverter()), names, info),
                profiles, upgrade, motion, rules, converter, configuration, refresh, new ConfigurationErrorValidator(defaults, parser), provider);
            var change = new ChangeSDCardStorageService(configuration, new ChangeStorageConfigurationService(installation, records, storage,
                new StatusInstallation(ruleClient, new RuleConditionExistService(), new LedActionRuleNameBuilder(In(new CameraLedActionRuleName())), filterer, new RecordingsTests.NoDelay()), converter, capabilities),
                refresh, new SDCardEncryptionOperation(encryption, new SDCardEncryptionService(disks), diskCache), selected, new StorageChangedMediator());
            var ntpServer = In(new NtpServer());
            var streamStorage = new StreamStorageService(null, cameras, null, provider, rules,
                new StreamProfilesConfigurationService(builder, profiles, converter, new StreamProfilesCacheService(cameras, nvrs, defaults, new StreamProfilesCache(null, null, null, null, null), recorderProfiles, converter), productTypes),
                events, null, devices, null, null, null, new NtpSettingsService(new CameraDeviceNtpService(param, ntpServer), null, ntpServer), productTypes, apis, recorderStorage, null, info, installation, connections);
            var sync = new InternetSiteSyncService(null, new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), new ClientCredentialsService()), new InternetSiteSettingService(In(new InternetSiteSetting()), null),
                null, null, null);
            var cleanUp = new CleanupStorageConfigurationService(rules, cacheRefresh, null, streamStorage, profiles, new ExternalDeviceLinkUpdater(list, null, connections), sync);
            var warnings = new Warnings();
            var progress = new Progress();

            async Task MoveToTheSdCardAsync()
            {
                await cacheRefresh.RefreshCachesAsync(Door);
                var configurations = await new StorageConfigurationRetriever(storage, ruleCache, cameras, names, info, filterer).GetStorageConfigurationsAsync(camera);
                var associations = new CameraToDiskAssociationsManager();
                var panel = new SDCardStorageControlViewModel(new StorageControlParameters(camera, null, () => { }, configurations, () => { }, () => 5), cameras, change, associations,
                    new SDCardAssignmentService(schedules, param), new SDCardConfirmService(encryption, warnings), new SdCardControlViewModelFactory(cameras, p => new SDCardControlViewModel(p, associations)),
                    provider, cleanUp, progress, installation, new WizardCameraFactory(connections), capabilities, info);
                Assert.True(panel.FinishStorageConfiguration());
                await progress.Task;
            }

            // The wizard also gives the older recorder's gateway its switch camera. The program ends and starts again, the devices
            // from the state file its run left: the recorders keep the gateway entry and the camera's recording rules, so its record
            // configuration is valid.
            var gateway = new NvrGatewayConfigurationService(connections, new HttpClientWrapper(), new TrustedDeviceCertificateCache());
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000015", "127.0.0.15", modes));
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000097", "127.0.0.20", modes));
            SimulatedHttpResponder.EnsureStarted();
            await gateway.AddDevicesAsync(devices.Create("ACCC8E000097"), new[] { "ACCC8E000015" }, CancellationToken.None);
            var state = Path.GetTempFileName();
            SimulatedDevices.StateFile = state;
            try
            {
                SimulatedDevices.SaveState();
                SimulatedDevices.Reset();
                _ = SimulatedDevices.All;
            }
            finally
            {
                SimulatedDevices.StateFile = null;
                File.Delete(state);
            }

            Assert.True((await gateway.GetConfiguredDevicesAsync(devices.Create("ACCC8E000097"), CancellationToken.None)).TryGetResponse(out var relayed));
            Assert.Equal("ACCC8E000015", Assert.Single(relayed).Serial);
            await cacheRefresh.RefreshCachesAsync(Recorder);
            var schedulesCache = new ScheduleCache(cameras, new OngoingTaskCache<string>(), new RecordScheduleService(ruleClient, new Rfc5545VeventConverter(new Rfc5545DateTimeConverter(), new Rfc5544RecurrenceRuleConverter()), names, info));
            var profilesCache = new StreamProfilesCache(profiles, param, converter, new VapixParametersParser(In(new ConfigureHdmiSetting())), cameras);
            schedulesCache.Initialize(cameras.Cameras);
            profilesCache.Initialize(cameras.Cameras);
            await Task.WhenAll(schedulesCache.RefreshAsync(camera, CancellationToken.None), profilesCache.RefreshAsync(camera, CancellationToken.None));
            var recordValidator = new RecordConfigurationValidator(new RecordingInfoService(cameras, schedulesCache, recordRules, profilesCache, parser, defaults, info), selected,
                new RecordingGroupService(new RecordingGroupClientWrapper(converter, new RecordingGroupClient()), defaults, In(new DefaultMotionDetectionBufferDurations()), vmds), provider, recordingGroups, info);
            Assert.True((await recordValidator.ValidateAsync(camera)).IsOk);

            await MoveToTheSdCardAsync();

            var card = SimulatedDisks.Find(SimulatedDevices.TryFindBySerialNumber(Door), Disk.SDCardId);
            Assert.Equal((DiskFileSystem.Ext4, DiskStatus.Mounted, 5), (card.FileSystem, card.Status, card.CleanupMaxAge));
            Assert.Equal(1, warnings.Count);
            Assert.Empty(reported);
            Assert.True((await validator.ValidateAsync(camera)).IsOk);
            Assert.Equal(Disk.SDCardId, (await selected.TryGetSelectedDiskAsync(camera))?.Id);

            SimulatedDevices.TryFindBySerialNumber(Door).ClockOffset += TimeSpan.FromHours(1);
            var recorded = await recordings.GetOldestRecordingAsync(camera, Disk.SDCardId, CancellationToken.None);
            Assert.NotNull(recorded);

            await MoveToTheSdCardAsync();
            Assert.Equal(1, warnings.Count);
            Assert.Empty(reported);
            Assert.Equal(recorded, await recordings.GetOldestRecordingAsync(camera, Disk.SDCardId, CancellationToken.None));
            SimulatedDevices.Reset();
        }

        private T In<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new ConfigurationJobsTests.Store(stored));
            return setting;
        }

        /// <summary>The user answers yes to every warning the dialog shows.</summary>
        private sealed class Warnings : IDoYouWantToContinueWarner
        {
            public int Count { get; private set; }
            public bool Warn(string title, string message) { Count++; return true; }
        }

        /// <summary>The progress window: keeps the task it shows.</summary>
        private sealed class Progress : IProgressService
        {
            public Task Task { get; private set; }
            public Task<T> ShowProgressDialogAsync<T>(IViewModelBase host, Task<T> task, string title, string description, string errorMessage = null, Func<T, bool> isResultSuccess = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null) => task;
            public Task<T> ShowProgressDialogAsync<T>(Task<T> task, string title, string description, string errorMessage = null, Func<T, bool> isResultSuccess = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null) => task;
            public Task ShowProgressDialogAsync(IViewModelBase host, Task task, string title, string description, string errorMessage = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null) => Task = task;
            public Task ShowProgressDialogAsync(Task task, string title, string description, string errorMessage = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null) => Task = task;
            public void ShowProgressDialog(IViewModelBase host, Task task, string title, string description, string errorMessage = null) => Task = task;
        }
    }
}
