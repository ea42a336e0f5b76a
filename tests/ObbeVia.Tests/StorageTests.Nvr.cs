using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Disks;
using Axis.Vapix.Nvr.ExternalDevice;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Nvr.Storage.Volume;
using Axis.Vapix.Param;
using Axis.Vapix.Recordings.RecordingGroups;
using Axis.Vapix.Recordings.Storage;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Common.Service.Cache.Private;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.Nvr.Private;
using CameraCompanion.Configuration.Caching.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.Attributes.Private;
using CameraCompanion.Devices.Cache.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.Nvr.Private;
using CameraCompanion.Devices.Storage.Private.StorageResolver;
using CameraCompanion.Metadata.Nvr.RecordingStatus.Private;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Recordings.ActionRules.Private;
using CameraCompanion.Recordings.RecordedVideoProvider.Private;
using CameraCompanion.Recordings.RecordingGroups.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Settings;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.InternetSites.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Wrappers.Vapix.ActionRules.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.RecordingGroups.Private;
using Common.Mediating.Private;
using Common.Settings;
using Xunit;
using ClientWrappers = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using NvrSystemService = CameraCompanion.Devices.Nvr.System.Private.NvrSystemService;
using RecorderInfoWrapper = CameraCompanion.Wrappers.Vapix.Nvr.Info.Private.NvrInfoClientWrapper;

namespace ObbeVia.Tests
{
    /// <summary>Storage devices and shares of cameras on the simulated recorders, through the recorder storage service and the storage resolver.</summary>
    public class StorageNvrServiceTests
    {
        private const string Camera = "ACCC8E000011";
        private static readonly Device Recorder = new Device("ACCC8E000099", new NetworkCredential("root", "pass"));
        private static readonly SecurityModeInfo Modes = new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https);
        private static readonly CancellationToken None = CancellationToken.None;

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private class Store : ISettingsService
        {
            private readonly System.Collections.Generic.Dictionary<object, object> values = new System.Collections.Generic.Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private static NvrStorageService Service()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Recorder.SerialNumber, "127.0.0.19", Modes));
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, useHttp);
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), new ParamClientWrapper(new ParamClient(), converter), new InfoClient(),
                new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter)), converter);
            return new NvrStorageService(new StorageClient(), converter, apis, new ExternalDeviceClientV2());
        }

        [Fact]
        public async Task CameraRecordingToTheRecorder_IsAddedGivenAShareWithFreshPasswordAndRemoved()
        {
            SimulatedDevices.Reset();
            var service = Service();
            Assert.True(await service.CreateExternalDeviceAsync(Recorder, Camera, new NetworkCredential("tunnel", "first"), "127.0.0.11", None));
            Assert.Equal(Camera, Assert.Single(await service.ListStorageDevicesAsync(Recorder, None)).MacAddress);

            await service.AddShareAsync(Recorder, new NvrNetworkShareParameters(Camera, 1000, "cam", null, "secret"), None);
            var existing = await service.TryGetExistingShareAsync(Recorder, Camera);
            var renewed = await service.CreateUpdatedNvrNetworkShareAsync(Recorder, existing, None);
            Assert.NotEqual("secret", renewed.Password);

            // The same service answers callers of the client-wrapper interface, which work from connection info.
            ClientWrappers.INvrStorageService wrappers = service;
            var connection = new ConnectionInfo("127.0.0.19", Modes);
            Assert.Equal(1000u, Assert.Single(await wrappers.ListSharesAsync(connection, Recorder.Credentials, None)).QuotaSizeMB);
            Assert.True(await service.RemoveShareAsync(connection, Recorder.Credentials, Camera, None));
            Assert.True(await service.DeleteStorageDeviceAsync(Recorder, Camera, None));
            Assert.Empty(await wrappers.ListStorageDevicesAsync(connection, Recorder.Credentials, None));
        }

        [Fact]
        public async Task CameraAlreadyOnTheRecorder_IsNotCreatedTwice()
        {
            SimulatedDevices.Reset();
            var service = Service();
            Assert.True(await service.CreateStorageDeviceAsync(Recorder, Camera, None));
            Assert.False(await service.CreateStorageDeviceAsync(Recorder, Camera, None));
            Assert.Single(await service.ListStorageDevicesAsync(Recorder, None));
        }

        /// <summary>A share gone from the recorder is not renewed: no password the recorder never set is handed back.</summary>
        [Fact]
        public async Task ShareTheRecorderNoLongerHas_IsNotRenewed()
        {
            SimulatedDevices.Reset();
            var service = Service();
            await service.AddShareAsync(Recorder, new NvrNetworkShareParameters(Camera, 1000, "cam", null, "secret"), None);
            var existing = await service.TryGetExistingShareAsync(Recorder, Camera);
            Assert.True(await service.RemoveShareAsync(new ConnectionInfo("127.0.0.19", Modes), Recorder.Credentials, Camera, None));

            Assert.Null(await service.CreateUpdatedNvrNetworkShareAsync(Recorder, existing, None));
        }

        /// <summary>
        /// Cameras added to an existing site (the add-cameras path) where the install put their storage: "Porch" on a volume with
        /// a limit on the older recorder ACCC8E000097 (9.40: no disk management by the program's rule), "Door" on the disk of ACCC8E000098.
        /// The storage resolver, nothing having asked for the recorders' attributes before it, reads each where it is, with no error.
        /// </summary>
        [Fact]
        public async Task CamerasAddedToASite_TheOlderRecordersOnItsVolume_TheNewerRecordersOnItsDisk_HaveTheirStorageOk()
        {
            SimulatedDevices.Reset();
            var store = new Store();
            T In<T>(T setting) where T : ISetting { setting.SetSettingsService(store); return setting; }
            var admin = In(new CameraAdminUserName());
            store.WriteSetting(admin, "root");
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var connections = new DeviceConnectionInfoCache();
            var changes = new DeviceCollectionChangeMediator();
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session);
            foreach (var (serial, address) in new[] { ("ACCC8E000097", "127.0.0.20"), ("ACCC8E000098", "127.0.0.18") })
            {
                connections.AddOrUpdate(new DeviceConnectionInfo(serial, address, Modes));
                recorders.AddOrUpdate(new[] { new NonCameraDevice(serial, new DeviceConnectionInfo(serial, address, Modes), ProductType.PritaRo) });
            }

            var credentials = new NetworkCredentialsService(users, passwords);
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            var cameras = new CameraService(list, new CameraListComposer(null, credentials, null), Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            var devices = new DeviceFactory(connections, credentials, null, (s, c) => new Device(s, c));
            var connectionInfo = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => connectionInfo), null, In(new UseHttp()));
            var param = new ParamClientWrapper(new ParamClient(), converter);
            var basicInfo = new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter);
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), param, new InfoClient(), basicInfo), converter);
            var productTypes = new ProductTypeService(session, recorders, new DeviceInfoCache(null, null));
            var attributes = new DeviceAttributesStore(null, null, devices, new NvrAttributeRetriever(apis), productTypes);

            // What the install left on the recorders: the older one's storage device, volume and limit for "Porch", the newer one's storage device for "Door".
            var recorderStorage = new NvrStorageService(new StorageClient(), converter, apis, new ExternalDeviceClientV2());
            var volumes = new NvrStorageVolumeClientWrapper(new StorageVolumeClient(), converter);
            var limits = new NvrRecordingStorageClientWrapper(new RecordingStorageClient(), converter);
            Assert.True(await recorderStorage.CreateStorageDeviceAsync(devices.Create("ACCC8E000097"), "ACCC8E000015", None));
            var volume = await volumes.CreateStorageVolumeAsync(devices.Create("ACCC8E000097"), "ACCC8E000015", 30, None);
            Assert.True(await limits.SetRecordingStorageLimitAsync(devices.Create("ACCC8E000097"), volume.StorageId, 2_000_000, None));
            Assert.True(await recorderStorage.CreateStorageDeviceAsync(devices.Create("ACCC8E000098"), Camera, None));

            // What the add cameras wizard does on finishing, and the recorded video provider the install sets.
            var added = new[] { ("Porch", "ACCC8E000015", "127.0.0.15", "ACCC8E000097"), ("Door", Camera, "127.0.0.11", "ACCC8E000098") };
            await new AddDeviceToSiteService(cameras, recorders, null, new DevicesJobsTests.NothingToSync(), new CameraListComposer(null, credentials, new ExternalDeviceConfigurationHelper()),
                new CertificateListSettingsService(In(new CertificateInfoList()), new TrustedDeviceCertificateCache())).AddDevicesAsync(
                added.Select(c => new AddableCamera(CameraId.NewId(), c.Item1, new DeviceConnectionInfo(c.Item2, c.Item3, Modes), new NetworkCredential("root", "pass"), 0, null)).ToList(),
                Array.Empty<NonCameraDevice>(), true);
            var provider = new RecordedVideoProviderService(null, list, changes, devices);
            Array.ForEach(added, c => provider.AddOrUpdate(c.Item2, c.Item4));

            // The recorders' caches refreshed as a log-in does, and the storage resolver the storage validation asks.
            var nvrs = new NvrService(recorders, devices, session, connections);
            var locker = new DeviceSerialLocker();
            var recorderDevices = new NvrDevicesCache(nvrs, locker, new OngoingTaskCache<string>(), recorderStorage);
            var recorderVolumes = new NvrVolumesCache(nvrs, locker, new OngoingTaskCache<string>(), volumes, attributes);
            var recorderLimits = new NvrStorageLimitCache(nvrs, locker, new OngoingTaskCache<string>(), limits, attributes);
            var disks = new DiskClientWrapper(new DiskClient(), param, converter, null, attributes, apis, productTypes);
            var recorderCapabilities = new NvrCapabilitiesCache(nvrs, locker, new OngoingTaskCache<string>(),
                new NvrSystemService(apis, new RecorderInfoWrapper(new InfoClient(), converter, apis), basicInfo, disks, converter));
            var recordingGroups = new RecordingGroupCache(nvrs, locker, new OngoingTaskCache<string>(), new RecordingGroupClientWrapper(converter, new RecordingGroupClient()), apis);
            var caches = new DeviceCacheService(new IDeviceCachePlugin[] { recorderDevices, recorderVolumes, recorderLimits, recorderCapabilities, recordingGroups });
            foreach (var recorder in new[] { "ACCC8E000097", "ACCC8E000098" })
            {
                caches.Initialize(recorder);
                await caches.RefreshAsync(recorder, None);
            }

            var rules = new ActionRuleCache(new ActionRuleClientWrapper(new ActionRuleClient(), converter), new TaskCache<string, IReadOnlyCollection<ActionRule>>(new Common.SystemServices.TimeSource()), users, cameras);
            var resolver = new StreamStorageResolver(recorderDevices, recorderVolumes, recorderLimits, new RecordingStatusCache(new RecordingStatusMediator(), cameras, null, null, rules, changes),
                provider, recorderCapabilities, recordingGroups, limits);
            var porch = Assert.IsType<StreamStorage>(await resolver.TryGetAsync(cameras.GetCamerasForDevice("ACCC8E000015").Single()));
            Assert.Equal(("ACCC8E000097", volume.StorageId, 2_000_000L, true), (porch.NvrSerial, porch.StorageId, porch.TotalSizeInKB, porch.IsOk));
            var door = Assert.IsType<StreamStorage>(await resolver.TryGetAsync(cameras.GetCamerasForDevice(Camera).Single()));
            Assert.Equal(("ACCC8E000098", "HDD_DISK", true), (door.NvrSerial, door.StorageId, door.IsOk));
            Assert.False((await attributes.GetDeviceAttributesAsync(devices.Create("ACCC8E000098"), ProductType.PritaRo)).HasVolumeCapabilities);
            SimulatedDevices.Reset();
        }
    }
}
