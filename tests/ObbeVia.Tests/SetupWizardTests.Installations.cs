using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Axis.MediaStreaming;
using Axis.MediaStreaming.DataStreaming;
using Axis.MediaStreaming.RtspClient;
using Axis.Vapix;
using Axis.Vapix.ActionRules;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Disks;
using Axis.Vapix.NetworkSettings;
using Axis.Vapix.Nvr.Discovery;
using Axis.Vapix.Nvr.ExternalDevice;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.Ipv4;
using Axis.Vapix.Nvr.Ipv6;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Nvr.Storage.Volume;
using Axis.Vapix.Param;
using Axis.Vapix.Recordings;
using Axis.Vapix.Recordings.Storage;
using Axis.Vapix.Simulation;
using Axis.Vapix.Users;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.AddCameras.Private;
using CameraCompanion.Common.Net.Private;
using CameraCompanion.Common.Service.Cache.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ActionRules.CustomAction;
using CameraCompanion.Devices.ActionRules.CustomAction.Private;
using CameraCompanion.Devices.ActionRules.Private;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.Attributes.Private;
using CameraCompanion.Devices.Cache.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.Discovery.Private.Bonjour;
using CameraCompanion.Devices.Discovery.Private.Bonjour.Private;
using CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery;
using CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.Devices.Ipv6.Private;
using CameraCompanion.Devices.NetworkSettings.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Parameters.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Private;
using CameraCompanion.Devices.Storage.Nvr.Private;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.Devices.Storage.SDCard;
using CameraCompanion.Devices.Storage.SDCard.Private;
using CameraCompanion.LiveView.CustomActions.Private;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.Streaming.Private;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Metadata.Private;
using CameraCompanion.Metadata.VirtualInputStateNotification;
using CameraCompanion.Metadata.VirtualInputStateNotification.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.NorraRia.Private;
using CameraCompanion.Recordings.ActionRules.Private;
using CameraCompanion.Recordings.MotionDetection.Private;
using CameraCompanion.Recordings.RecordedVideoProvider.Private;
using CameraCompanion.Recordings.Schedules.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Sites.Private.NorraRia;
using CameraCompanion.Wrappers.Vapix.ActionRules.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using CameraCompanion.Wrappers.Vapix.NetworkSettings.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv4.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Ipv6.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.Users.Private;
using Common.Mediating.Private;
using Common.Net;
using Common.Security.Private;
using Common.Settings;
using Xunit;
using NvrAuthenticationClient = CameraCompanion.Devices.Nvr.Authentication.Private.NvrAuthenticationClient;
using NvrConnectedDevicesService = CameraCompanion.Devices.Nvr.ConnectedDevices.Private.NvrConnectedDevicesService;
using NvrInfoClientWrapper = CameraCompanion.Wrappers.Vapix.Nvr.Info.Private.NvrInfoClientWrapper;
using NvrSystemService = CameraCompanion.Devices.Nvr.System.Private.NvrSystemService;

namespace ObbeVia.Tests
{
    /// <summary>Install steps of the setup wizard on the simulated camera 127.0.0.11, in the order InstallSequence runs them.</summary>
    public class SetupWizardInstallationTests
    {
        private const string Serial = "ACCC8E000011";

        [Fact]
        public async Task Install_SetsUpWebInterfaceSkipsDeviceWizardAndFormatsTheChosenSdCard()
        {
            SimulatedDevices.Reset();
            var simulated = SimulatedDevices.TryFindBySerialNumber(Serial);
            var camera = Camera(SimulatedDisks.Find(simulated, Disk.SDCardId).ToDisk());
            var converter = StorageDiskHealthTests.Converter();
            var param = new ParamClientWrapper(new ParamClient(), converter);

            await new InitialWebGuiParametersInstallation(param).SetParametersAsync(camera);
            await new SkipAcaWizardInstallation(param, converter).SetSkipWizardParameterAsync(camera);
            await Disks().InstallDisksAsync(new[] { camera }, "pass", CancellationToken.None);

            var card = SimulatedDisks.Find(simulated, Disk.SDCardId);
            Assert.Equal(("yes", "yes"), (simulated.GetParameter(VapixParameters.WebGuiInitialSetupDone), simulated.GetParameter(VapixParameters.SkipSetupWizard)));
            Assert.Equal((DiskFileSystem.Ext4, DiskStatus.Mounted, card.TotalSize), (card.FileSystem, card.Status, card.FreeSize));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task Install_KeepsAnEncryptedCardEncryptedUnderTheNewPassword()
        {
            SimulatedDevices.Reset();
            var card = SimulatedDisks.Find(SimulatedDevices.TryFindBySerialNumber(Serial), Disk.SDCardId);
            card.FileSystem = DiskFileSystem.Ext4;
            card.EncryptionEnabled = true;
            card.Passphrase = "old";

            await Disks().InstallDisksAsync(new[] { Camera(card.ToDisk()) }, "pass", CancellationToken.None);

            Assert.Equal((true, "pass", DiskStatus.Mounted), (card.EncryptionEnabled, card.Passphrase, card.Status));
            SimulatedDevices.Reset();
        }

        /// <summary>
        /// The wizard's storage step (its page, StorageSetupControlViewModel, is WPF: this goes through the service it calls) on a new site,
        /// with the recorders found on the network: "Door" is plugged into port 1 of recorder ACCC8E000098's switch, "Porch" into port 1 of
        /// the older recorder ACCC8E000097 (firmware 9.40: no disk management), "Gate" into no switch; then the install's recorder storage
        /// step (InstallService.SetupNvrsAsync), after which the program reaches "Porch" through the older recorder's tunnel.
        /// </summary>
        [Fact]
        public async Task StorageStepAndInstall_SwitchCamerasRecordOnTheirRecorders_TheOlderOnesThroughAVolumeAndTunnel_TheOtherOnItsSdCard()
        {
            SimulatedDevices.Reset();
            var stored = new Dictionary<object, object>();
            T In<T>(T setting) where T : ISetting { setting.SetSettingsService(new Store(stored)); return setting; }
            var connections = new DeviceConnectionInfoCache();
            var tunnels = new TunnelAddressHandler();
            var connectionInfo = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, tunnels, null));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => connectionInfo), null, In(new UseHttpSetting()));
            var admin = In(new CameraAdminUserName());
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Mediator());
            var changes = new DeviceCollectionChangeMediator();
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session);
            var modes = new SecurityModeService(null, null, recorders);
            var credentials = new NetworkCredentialsService(users, passwords);
            var factory = new DeviceFactory(connections, credentials, modes, (s, c) => new Device(s, c));
            var param = new ParamClientWrapper(new ParamClient(), converter);
            var info = new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter);
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), param, new InfoClient(), info), converter);
            var recorderInfo = new NvrInfoClientWrapper(new InfoClient(), converter, apis);
            var capabilities = new DeviceCapabilitiesParser(new VmdSupportService(In(new MinAcapVmd2()), In(new MinAcapVmd3()), In(new MinAcapVmd4())));
            var productTypes = new ProductTypeService(session, recorders, new DeviceInfoCache(null, null));
            var attributes = new DeviceAttributesStore(null, new StaticDeviceInfoCacheRetriever(param, capabilities), factory, new NvrAttributeRetriever(apis), productTypes);
            var disks = new DiskClientWrapper(new DiskClient(), param, converter, null, attributes, apis, productTypes);
            var provider = new RecordedVideoProviderService(new ConnectSiteService(new DefaultSiteName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null), null, changes, factory);
            var names = new RecordActionRuleNameBuilder(In(new CameraContinuousActionName()), In(new CameraMotionActionName()), In(new CameraContinuousActionRuleName()), In(new CameraMotionActionRuleName()),
                In(new CameraLowQualityActionRuleName()), provider);
            var parser = new RecordActionRuleParser(names, null);
            var rules = new ActionRuleService(new ActionRuleClientWrapper(new ActionRuleClient(), converter), null, null, null, parser, names, new ActionRuleFilterer(In(new CameraMotionActionRuleName()),
                In(new CameraContinuousActionRuleName()), In(new CameraLowQualityActionRuleName()), In(new CameraLedActionRuleName()), names), converter, null, null);
            var schedules = new ScheduledRecordingService(null, parser, names, rules, null, null, null, null, null, null, provider, converter, null);
            var (ssdp, bonjour) = NetworkSearch();
            var discovery = new NvrDiscoveryService(new DiscoveryService(new AddressRangeFilter(In(new DiscoveryOptions())), ssdp, bonjour, new SerialNumberFilter(In(new SerialNumberFilterListSetting()))));
            var nvrCredentials = new NvrCredentialsService(new NvrAuthenticationClient(new RecordingClient(), recorderInfo, converter), connections, modes, credentials);
            var recorderStorage = new NvrStorageService(new StorageClient(), converter, apis, new ExternalDeviceClientV2());
            var system = new NvrSystemService(apis, recorderInfo, info, disks, converter);
            var switches = new SelectableNvrProvider(recorderStorage,
                new NvrConnectedDevicesService(new NetworkSettingsClientWrapper(new NetworkSettingsClient(), converter), new DiscoveryClient(), converter, factory, apis), system);
            var identifier = new NvrIdentifier();
            // The container's four selectors; what is left null is reached only for cameras that already have recording rules.
            var storage = new StorageSetupService(rules, disks, new IStorageSelectorPlugin[]
            {
                new AlreadyInstalledStorageSelector(schedules, null, discovery, nvrCredentials, factory, identifier, recorders, session),
                new InheritDeviceStorageSelector(null, identifier),
                new NvrStorageSelector(discovery, switches, admin, nvrCredentials, factory, new NvrService(recorders, factory, session, connections), recorders, session,
                    new UsersClientWrapper(new UsersClient(), converter), modes, new StreamStorageFactory(new SecurePasswordGenerator())),
                new SdCardStorageSelector(new SDCardAssignmentService(schedules, param)),
            }, schedules, new NetworkShareParser(), param, identifier);
            // The cameras as the add-cameras page gives a single-view camera it found (ParameterService, then WizardCameraFactory, which caches its connection).
            var described = new ParameterService(param, new VapixParametersParser(In(new ConfigureHdmiSetting())), capabilities, new CameraAddressParser(), converter);
            async Task<WizardCamera> FoundAsync(string name, string address)
            {
                var (mode, root) = (new SecurityModeInfo(80, 443, SecurityModePolicies.Http), new NetworkCredential("root", "pass"));
                var camera = await described.GetCameraInfoAsync(address, mode, root, CancellationToken.None);
                connections.AddOrUpdate(new DeviceConnectionInfo(camera.SerialNumber, address, mode));
                return new WizardCamera(name, camera.SerialNumber, root, 0, camera.ModelName, camera.VideoSourceCount > 1, camera.IsMultipleViewDevice, camera.VideoSourceCount,
                    camera.FirmwareVersion, string.Empty, camera.DeviceCapabilities, camera.ProductType, false);
            }

            var door = await FoundAsync("Door", "127.0.0.11");
            var gate = await FoundAsync("Gate", "127.0.0.16");
            var porch = await FoundAsync("Porch", "127.0.0.15");
            // The recorder search (Bonjour and SSDP) runs its full eight seconds; the simulated devices answer Bonjour.
            using (var responder = new SimulatedDiscoveryResponder())
            {
                responder.Start();
                await storage.DetermineAndSetupStorageAsync(new[] { door, gate, porch }, "Site-Pass1", CancellationToken.None);
            }

            // The recorder takes the camera's stream onto its own disk; the older recorder onto a volume for it; the other camera records on its SD card.
            var onRecorder = Assert.IsType<StreamStorageInfo>(door.StorageInformation);
            Assert.Equal(("ACCC8E000098", "HDD_DISK"), (onRecorder.NvrDevice.SerialNumber, onRecorder.DiskId));
            var onOlder = Assert.IsType<StreamStorageInfo>(porch.StorageInformation);
            Assert.Equal(("ACCC8E000097", "storage_ACCC8E000015"), (onOlder.NvrDevice.SerialNumber, onOlder.DiskId));
            Assert.Equal(Disk.SDCardId, Assert.IsType<SdCardStorageInformation>(gate.StorageInformation).DiskId);

            // The install's recorder storage step: the device on the recorder, then (older recorder) its volume, tunnel and gateway entry, and the quotas.
            var volumes = new NvrStorageVolumeClientWrapper(new StorageVolumeClient(), converter);
            var recorderNetwork = new NvrNetworkSettingsService(new NvrIpv6ClientWrapper(new Ipv6Client(), converter, new NvrIpv6AddressCache()), new NvrIpv4ClientWrapper(new Ipv4Client(), converter),
                new NetworkSettingsClientWrapper(new NetworkSettingsClient(), converter), apis);
            var recorderIpv6 = new NvrIpv6InstallationService(recorderNetwork, new NvrIpv4AddressCache(), new NvrIpv6AddressCache(), discovery, new DiscoveryMediator(), new TaskCache<Device, bool>(new Common.SystemServices.TimeSource()), null, connections);
            var install = new NvrStorageInstallationService(new INvrStorageInstallerPlugin[]
            {
                new NvrStreamStorageInstallationService(new NvrStorageDeviceService(recorderStorage, connections, admin, recorderIpv6), volumes,
                    new NvrGatewayConfigurationService(connections, new HttpClientWrapper(), new TrustedDeviceCertificateCache()), connections,
                    new Ipv6DeviceStorageService(null, new IpAddressDeviceClient(param, new CameraAddressParser(), converter), null, converter, null, null, null, connections), new TrustedGatewayCertificateCache(), apis, passwords),
            }, new NvrQuotaService(recorderStorage, volumes, new NvrRecordingStorageClientWrapper(new RecordingStorageClient(), converter), new StorageSegmentFilterer(), system));
            SimulatedHttpResponder.EnsureStarted();
            var installed = await install.PrepareNvrStorageAndGetUpdatedCamerasAsync(new[] { door, gate, porch }, "Site-Pass1", CancellationToken.None);

            Assert.Equal(new[] { door, gate, porch }, installed);
            Assert.Same(onOlder, porch.StorageInformation);
            var older = SimulatedDevices.TryFindBySerialNumber("ACCC8E000097");
            Assert.Equal("storage_ACCC8E000015", Assert.Single(Axis.Vapix.Nvr.SimulatedRecorder.Of(older).Volumes).StorageId);
            Assert.NotNull(older.RelayedDevice("ACCC8E000015"));
            var tunnel = (await connections.GetAsync("ACCC8E000015")).Tunnel;
            Assert.Equal(("ACCC8E000097", 8080u, 8443u), (tunnel.SerialNumber, tunnel.HttpPort, tunnel.HttpsPort));

            // The device library's requests as the container sets them up: the program's URI builder and headers take the tunnel.
            new SimulatedVapixRequests(new CustomUriBuilderProvider(new NorraRiaDeviceAddressService(In(new NorraRiaEnvironmentSetting())), tunnels),
                new VapixHeaderProvider(new UserAgentConfiguration(new ProductVersion()), tunnels)).Start();
            await param.SetParametersAsync(porch.ToDevice(), new NameValueCollection { { "Image.I0.Appearance.Rotation", "180" } }, CancellationToken.None);
            var read = await param.GetParametersAsync(porch.ToDevice(), UserGroup.Admin, new[] { "Image.I0.Appearance.Rotation" }, CancellationToken.None);
            Assert.Equal(("180", "180"), (read["Image.I0.Appearance.Rotation"], SimulatedDevices.TryFindBySerialNumber("ACCC8E000015").GetParameter("Image.I0.Appearance.Rotation")));

            // Live view asks the recorder for the camera's stream, which comes at the camera's resolution.
            var threads = new FilterThreadProvider(In(new MediaStreamingConfigurationSetting()), () => new RtspUrlBuilder(connections, connectionInfo, tunnels, null),
                new UserAgentConfiguration(new ProductVersion()), connectionInfo, () => new AudioDiscarder(new AxisMediaTypeService()), tunnels, new HttpsCertificateValidationService(null, null));
            var live = new LiveViewTests.Channel();
            using (var stop = new CancellationTokenSource(TimeSpan.FromMilliseconds(400)))
            {
                var runner = new FilterChainRunner(await threads.CreateLiveThreadAsync(new LiveConnectionPoint(new MediaServerInformation("ACCC8E000015", porch.Credentials, 0), Guid.NewGuid(),
                    v => { }, r => { }, new LiveMediaConfiguration(null, audioDisabled: true)), live));
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => runner.ExecuteAsync(stop.Token));
            }

            Assert.Equal(new[] { 1280 * 720 / 20 }, live.Frames().Where(f => f.Format == MajorFormat.Video).Select(f => f.Length).Distinct());

            // The metadata stream goes to the recorder's gateway port naming the camera in its headers: the camera's events come through it, and it stays open.
            var inputs = new VirtualInputMediator();
            var metadata = new FilterThreadCreator(new UserAgentConfiguration(new ProductVersion()), s => new MetadataReceiver(s, new MetadataEventParser(), new IMetaDataEventProcessor[] { new VirtualInputEventProcessor(inputs) }),
                connectionInfo, tunnels, new RtspUrlBuilder(connections, connectionInfo, tunnels, null), new HttpsCertificateValidationService(null, null));
            var input = ((IVirtualInputStateChangedNotifier)inputs).VirtualInputChanged.FirstAsync().Timeout(TimeSpan.FromSeconds(5)).ToTask();
            // The live view's custom action (its command is WPF: the service it calls, with the state its view model shows) raises the camera's input through the tunnel,
            // pressed before the camera's event stream opens: the stream's initial state then shows it on.
            var customActions = new CustomActionService(null, new VirtualInputService(new ActionRuleClientWrapper(new ActionRuleClient(), converter)), inputs, changes, null);
            var action = new CustomActionViewModel(new CustomActionViewModelParameters("Porch light", new Camera(CameraId.NewId(), "Porch", "ACCC8E000015", porch.Credentials, 0), 3, CustomActionType.Unlimited), customActions, null);
            Assert.True(await customActions.TriggerCustomActionAsync(porch.ToDevice(), 3, action.CustomActionType, action.PortState));
            using (var stop = new CancellationTokenSource())
            {
                var events = new FilterChainRunner(await metadata.CreateFilterThreadAsync(porch.ToDevice())).ExecuteAsync(stop.Token);
                Assert.True(SpinWait.SpinUntil(() => SimulatedMetadataEvents.Publish("127.0.0.15", "<MetadataStream/>") == 1, 5000));
                Assert.True(SpinWait.SpinUntil(() => action.PortState == PortState.Active, 5000));
                Assert.Equal(("ACCC8E000015", 3u), ((await input).SerialNumber, (await input).VirtualPort));
                Assert.True(await customActions.TriggerCustomActionAsync(porch.ToDevice(), 3, action.CustomActionType, action.PortState));
                Assert.True(SpinWait.SpinUntil(() => action.PortState == PortState.Inactive, 5000));
                Assert.False(SimulatedActionRules.Of(SimulatedDevices.TryFindBySerialNumber("ACCC8E000015")).VirtualInputs[3]);
                Assert.False(events.IsCompleted);
                stop.Cancel();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => events);
            }

            // A camera the recorder's gateway does not list is refused through its tunnel, its metadata stream too.
            connections.AddOrUpdate((await connections.GetAsync("ACCC8E000011")).With(externalDeviceInfo: tunnel));
            await Assert.ThrowsAsync<VapixProtocolException>(() => param.GetParametersAsync(door.ToDevice(), UserGroup.Admin, new[] { "Image.I0.Appearance.Rotation" }, CancellationToken.None));
            await Assert.ThrowsAsync<MediaException>(async () => await new FilterChainRunner(await metadata.CreateFilterThreadAsync(door.ToDevice())).ExecuteAsync(CancellationToken.None));
            new SimulatedVapixRequests(null, null).Start();
            SimulatedDevices.Reset();
        }

        /// <summary>The program's network search (SSDP and Bonjour), joined as in the program.</summary>
        internal static (SsdpService Ssdp, BonjourService Bonjour) NetworkSearch()
        {
            var searchInfos = new ISsdpSearchInfo[] { new SsdpCameraSearchInfo(), new SsdpNasSearchInfo(), new SsdpPritaRoSearchInfo() };
            var ssdp = new SsdpService(new IPAddressHelper(), new SearchAgent(end => new ActiveReceiver(new Sender(searchInfos), e => new UdpClientWrapper(e), end), (end, group) => new PassiveReceiver(e => new UdpClientWrapper(e), end, group)),
                new SsdpDeviceFactory(new BasicAuthenticationWebTaskClient(new BasicAuthenticationHttpTaskClient(new UserAgentConfiguration(new ProductVersion()))), new DeviceXmlParser()),
                new SsdpPacketParser(), searchInfos);
            var bonjour = new BonjourService(new BonjourParser(), new NetworkHelper(), new IBonjourSearchInfo[] { new BonjourCameraSearchInfo(), new BonjourNasSearchInfo(), new BonjourPritaRoSearchInfo() }, new DiscoveryMediator());
            return (ssdp, bonjour);
        }

        private sealed class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values;
            public Store(Dictionary<object, object> values) => this.values = values;
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private static DiskInstallation Disks() => new DiskInstallation(new DiskClientWrapper(new DiskClient(), null, StorageDiskHealthTests.Converter(), null, null, null, null));

        private static InstallCamera Camera(Disk sdCard)
            => new InstallCamera("Door", new NetworkCredential("root", "pass"), 0, false, false, 1, Serial, new SdCardStorageInformation(sdCard), default, "M3106-L Mk II", "10.12.114", null, ProductType.Camera);
    }
}
