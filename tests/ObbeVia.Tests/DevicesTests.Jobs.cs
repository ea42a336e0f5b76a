using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Maintenance;
using Axis.Vapix.NetworkSettings;
using Axis.Vapix.Nvr;
using Axis.Vapix.Nvr.Discovery;
using Axis.Vapix.Nvr.Poe;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using Axis.Vapix.Users;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus.Private;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Cameras.Status.Private;
using CameraCompanion.Common.Service.Cache.Private;
using CameraCompanion.Common.UI.Commands.Private;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Caching;
using CameraCompanion.Configuration.Caching.Nvr.Private;
using CameraCompanion.Configuration.Caching.Private;
using CameraCompanion.Configuration.ConfigurationTasks.Private;
using CameraCompanion.Configuration.Operations.Private;
using CameraCompanion.Configuration.Private;
using CameraCompanion.Configuration.Validators.Private;
using CameraCompanion.Configuration.Validators.Private.Notification;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Cache.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Firmware.Private;
using CameraCompanion.Devices.Maintenance;
using CameraCompanion.Devices.Nvr.ConnectedDevices.Private;
using CameraCompanion.Devices.Nvr.Poe.Private;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Parameters.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.Refresh.Private;
using CameraCompanion.Devices.Restart.Private;
using CameraCompanion.Devices.Restore.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.ConnectedDevices.Private;
using CameraCompanion.Metadata.Private;
using CameraCompanion.Metadata.SystemReady.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Recordings.MotionDetection.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Settings;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private.UserAccount;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.InternetSites.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Maintenance.Private;
using CameraCompanion.Wrappers.Vapix.NetworkSettings.Private;
using CameraCompanion.Wrappers.Vapix.Nvr.Poe.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.Users.Private;
using Common.Mediating.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Restart, restore and add of cameras on a site whose password is "secret", the root password of the two-view camera.</summary>
    public class DevicesJobsTests
    {
        private const string Hall = "ACCC8E000013";
        private const string SitePassword = "secret";
        private readonly Dictionary<object, object> stored = new Dictionary<object, object>();

        [Fact]
        public async Task RestartAHealthyCamera_IsOfferedWhileNotInMaintenance_AndRestartsIt()
        {
            var site = await LogInAsync();
            var selection = new DeviceSelectionMediator();
            selection.NotifySelectionChange(Hall);
            DeviceCommandService Commands() => new DeviceCommandService(selection, site.Cameras, site.Status, site.Connections, selection, new NoRequery());
            var restartService = new RestartService(site.Devices, site.ProductTypes, null, site.Blocking, new RestartDeviceOperation(site.Restarter, site.ProductTypes),
                                                    null, site.Connections, null, null, null);
            var restart = new RestartCommand(selection, null, restartService, Commands());
            var restore = new RestoreCommand(null, selection, null, Commands());

            Assert.True(restart.CanExecute() && restore.CanExecute());
            site.Connections.EnableMaintenanceMode(Hall);
            Assert.False(restart.CanExecute() || restore.CanExecute());
            site.Connections.DisableMaintenanceMode(Hall, ConnectionStatus.Ok);

            // What the command runs once the user has confirmed.
            await restartService.RestartAsync(Hall);
            var camera = SimulatedDevices.TryFindBySerialNumber(Hall);
            for (var i = 0; i < 100 && !(camera.RestartCount == 1 && site.Connections.GetStatus(Hall) == ConnectionStatus.Ok && restart.CanExecute()); i++)
            {
                await Task.Delay(50);
            }

            Assert.Equal(1, camera.RestartCount);
            Assert.True(restart.CanExecute());
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task RestoreTheTwoViewCamera_FindsItWithTheDefaultAccount_AndReinstallsBothViewsWithTheSitePassword()
        {
            var site = await LogInAsync();
            var restore = new FactoryDefaultService(new MaintenanceClientWrapper(new MaintenanceClient(), site.Converter), site.Restarter, site.Devices, site.Cache,
                                                    new UsersClientWrapper(new UsersClient(), site.Converter));
            var result = new ConfigurationResult();
            var movedOn = new TaskCompletionSource<bool>();
            MaintenanceControlViewModel page = null;
            // The maintenance wizard's first page; moving on, the wizard takes the page's cameras into its result.
            page = new MaintenanceControlViewModel(new MaintenanceInfo(Hall, MaintenanceOperation.Restore),
                () => { page.AppendConfigurationResult(result); movedOn.SetResult(true); return Task.CompletedTask; },
                new WizardCamerasCreator(site.Info, site.Firmware, site.Capabilities, site.Cameras), new MaintenanceService(restore), new NoRequery(),
                site.Configuration, site.Refresh, null, site.Cameras, site.Devices, site.Cache);

            page.ApplyConfigurationResult(result, WizardDirection.Next);
            Assert.Same(movedOn.Task, await Task.WhenAny(movedOn.Task, Task.Delay(TimeSpan.FromSeconds(10))));

            Assert.Equal(MaintenanceState.Successful, page.OperationState);
            var camera = SimulatedDevices.TryFindBySerialNumber(Hall);
            Assert.Equal("root:pass", string.Join(",", camera.Users.Select(u => $"{u.Name}:{u.Password}")));
            Assert.Equal("Hall 0/2, Hall 2 1/2", string.Join(", ", result.AddedCameras.Select(c => $"{c.Name} {c.VideoSourceIndex}/{c.VideoSourceCount}")));

            // The install's user step, as the wizard's finish page runs it for the device.
            var param = new ParamClientWrapper(new ParamClient(), site.Converter);
            var accounts = new DeviceUserAccountService(new UsersClientWrapper(new UsersClient(), site.Converter), new CredentialsVerifier(param, site.Converter),
                                                        In(new CameraAdminUserName()), site.Converter);
            await new UserInstallation(accounts).InstallAdminAndUpdateRootUserAsync(new InstallCamera(result.AddedCameras.First(), null), SitePassword);
            Assert.Equal("root:secret", string.Join(",", camera.Users.Where(u => u.Name == "root").Select(u => $"{u.Name}:{u.Password}")));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task AddACameraWithTheSitePassword_LogsInWithIt_AndAddsBothViewsToTheSite_WithItsRecorderCheckedAgain()
        {
            // The add-cameras pages and items (Visibility: WPF, not under Mono) propose the site password first, then the defaults.
            var site = await LogInAsync(cameraInSite: false);
            var converter = new ToVapixDeviceConverter(null, null, In(new UseHttpSetting()));
            var param = new ParamClientWrapper(new ParamClient(), converter);
            var mode = await new SecurityModeService(new SecurityModeDeviceClient(param, new VapixDeviceForSecurityModeFactory()), null, null)
                .GetSecurityModeInfoAsync("127.0.0.13", 80, 443, CancellationToken.None);
            var proposed = new CameraCompanion.Cameras.AddCameras.CredentialsProposer(In(new CameraAdminUserName())).CreateSuggestedCredentials(site.Passwords.Password, true);
            var credentials = await new CredentialsVerifier(param, converter).GetCorrectAdminCredentialsAsync("127.0.0.13", mode, proposed, CancellationToken.None);
            var info = await new CameraCompanion.Cameras.AddCameras.Private.ParameterService(param, new VapixParametersParser(In(new ConfigureHdmiSetting())),
                new DeviceCapabilitiesParser(new VmdSupportService(In(new MinAcapVmd2()), In(new MinAcapVmd3()), In(new MinAcapVmd4()))),
                new CameraCompanion.Devices.Ipv6.Private.CameraAddressParser(), converter).GetCameraInfoAsync("127.0.0.13", mode, credentials, CancellationToken.None);
            site.Cache.AddOrUpdate(new DeviceConnectionInfo(info.SerialNumber, "127.0.0.13", mode));
            var views = Enumerable.Range(0, info.VideoSourceCount).Select(i => new WizardCamera("Hall " + i, info.SerialNumber, credentials, (uint)i, info.ModelName,
                info.VideoSourceCount > 1, info.IsMultipleViewDevice, info.VideoSourceCount, info.FirmwareVersion, string.Empty, info.DeviceCapabilities, info.ProductType, false));

            // The recorder the wizard stores to is put in the site by its lookups before the install gives it the site password: refused.
            var atRecorder = new DeviceConnectionInfo("ACCC8E000097", "127.0.0.20", new SecurityModeInfo(80, 443, SecurityModePolicies.Http));
            var recorder = new CameraCompanion.NonCameraDevices.NonCameraDevice("Recorder", atRecorder, CameraCompanion.Devices.ProductInfo.ProductType.PritaRo);
            site.Cache.AddOrUpdate(atRecorder);
            site.Connections.Start();
            site.Recorders.AddOrUpdate(new[] { recorder });
            for (var i = 0; i < 50 && site.Connections.GetStatus("ACCC8E000097") != ConnectionStatus.InvalidCredentials; i++) await Task.Delay(100);
            SimulatedDevices.TryFindBySerialNumber("ACCC8E000097").Users.Single(u => u.Name == "root").Password = SitePassword;

            // What the add cameras wizard does on finishing.
            var converterToSite = new AddableCameraConverter(site.Cache);
            var cameras = await Task.WhenAll(views.Select(c => converterToSite.ConvertToAddableCameraAsync(c, c.Credentials)));
            await new AddDeviceToSiteService(site.Cameras, site.Recorders, null, new NothingToSync(), new CameraListComposer(null, site.Credentials, new ExternalDeviceConfigurationHelper()),
                                             new CertificateListSettingsService(In(new CertificateInfoList()), new TrustedDeviceCertificateCache())).AddDevicesAsync(cameras, new[] { recorder }, true);
            for (var i = 0; i < 50 && site.Connections.GetStatus("ACCC8E000097") != ConnectionStatus.Ok; i++) await Task.Delay(100);

            Assert.Equal(ConnectionStatus.Ok, site.Connections.GetStatus("ACCC8E000097"));
            Assert.Equal(("root", SitePassword), (credentials.UserName, credentials.Password));
            Assert.Equal(new uint[] { 0, 1 }, site.Cameras.GetCamerasForDevice(Hall).Select(c => c.VideoSourceIndex).OrderBy(i => i));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task OperatorAndViewerAccounts_AreSetUpOnTheSiteDevices_EachInItsOwnGroup()
        {
            // What the account dialog's OK runs for the whole site.
            var site = await LogInAsync();
            var access = new UserAccessService(site.Cameras, new AccountService(new UsersClientWrapper(new UsersClient(), site.Converter), In(new CameraOperatorUserName()),
                In(new CameraViewerUserName()), new ParamClientWrapper(new ParamClient(), site.Converter), site.Provider),
                new CameraCompanion.Devices.Nvr.Private.NvrService(site.Recorders, site.Devices, site.Session, site.Cache));

            Assert.True((await access.AddOrUpdateOperatorAccountAsync("operator-pw", true)).Succeeded);
            Assert.True((await access.AddOrUpdateViewerAccountAsync("viewer-pw", false)).Succeeded);

            var camera = SimulatedDevices.TryFindBySerialNumber(Hall);
            Assert.Equal("ACCOperator:Operator, ACCViewer:Viewer", string.Join(", ", camera.Users.Where(u => u.Name.StartsWith("ACC")).Select(u => $"{u.Name}:{u.Group}")));
            var states = await access.GetAccountStatesAsync();
            Assert.True(states.Operator.Exists == AccountExist.OnAllCameras && states.Operator.HasPassword);
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task WaitForDevice_ACameraWhoseCertificateIsNotTrusted_EndsWithUntrustedCertificate()
        {
            var site = await LogInAsync();
            var users = new CurrentUserService(In(new CameraAdminUserName()), In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var connectivity = new ConnectivityService(new HttpConnectivityClientWrapper(site.Converter, new UntrustedCertificate()), users, null, site.Cache, site.Provider, null, null);
            var ready = new SystemReadyMediator(new MetadataServiceStateMediator());
            ready.NotifySystemReadyChanged(Hall, true);
            var rediscovery = new RediscoveryService(null, site.Cache, connectivity, new ShortDelay(), new Common.SystemServices.TimeSource(),
                                                     new SystemReadyService(new TemporaryMetadataService(site.Cameras, null), ready, In(new SystemReadyTimeoutSetting()), new ShortDelay()));

            var status = await rediscovery.WaitForDeviceAsync(CameraCompanion.Devices.ProductInfo.ProductType.Camera, site.Devices.Create(Hall), CancellationToken.None);

            Assert.Equal(ConnectionStatus.UntrustedCertificate, status);
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task RestartPoeOnTheCamerasRecorderPort_PutsTheCameraInMaintenanceBeforeThePortGoesOff_AndCyclesThePortOnce()
        {
            var site = await LogInAsync();
            // The site's recorder, with the site password, and the camera plugged into its port 1.
            var recorder = SimulatedDevices.TryFindBySerialNumber("ACCC8E000098");
            recorder.Users.Single(u => u.Name == "root").Password = SitePassword;
            recorder.SwitchPorts[1] = new List<string> { Hall };
            var atRecorder = new DeviceConnectionInfo(recorder.SerialNumber, "127.0.0.18", new SecurityModeInfo(80, 443, SecurityModePolicies.Http));
            site.Cache.AddOrUpdate(atRecorder);
            site.Recorders.AddOrUpdate(new[] { new CameraCompanion.NonCameraDevices.NonCameraDevice("Recorder", atRecorder, CameraCompanion.Devices.ProductInfo.ProductType.PritaRo) });
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), new ParamClientWrapper(new ParamClient(), site.Converter), new Axis.Vapix.Nvr.Info.InfoClient(),
                new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), site.Converter)), site.Converter);
            var ports = new NvrDirectlyConnectedDevicesCache(new NvrService(site.Recorders, site.Devices, site.Session, site.Cache), new DeviceSerialLocker(), new OngoingTaskCache<string>(),
                new NvrConnectedDevicesService(new NetworkSettingsClientWrapper(new NetworkSettingsClient(), site.Converter), new DiscoveryClient(), site.Converter, site.Devices, apis));
            await ports.RefreshAsync(recorder.SerialNumber, CancellationToken.None);
            var poe = new PoeSeenByCamera(site.Connections);

            await new RestartPoeService(site.Configuration, site.Blocking, new NvrPoeClientWrapper(poe, site.Converter), new ShortDelay(),
                new DirectlyConnectedDevicesService(site.Cameras, ports), site.ProductTypes, site.Restarter).RestartPoeAsync(recorder.SerialNumber, 1, CancellationToken.None);

            Assert.Equal(ConnectionStatus.InMaintenance, poe.CameraAtSwitchOff);
            Assert.Equal(1, SimulatedRecorder.Of(recorder).PortCycles[0]);
            SimulatedDevices.Reset();
        }

        /// <summary>
        /// The program's site chain logged in with the site password: the two-view camera's views in the site (unless told otherwise),
        /// its connection status, configuration, maintenance, restart and rediscovery, and its caches refreshed once as after a log-in.
        /// </summary>
        private async Task<Site> LogInAsync(bool cameraInSite = true)
        {
            SimulatedDevices.Reset();
            var site = new Site { Changes = new DeviceCollectionChangeMediator(), Cache = new DeviceConnectionInfoCache() };
            site.Passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            stored[admin] = "root";
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = site.Session = new SiteSession(site.Passwords, users, new Mediator());
            session.StartSession(UserAccessLevel.Administrator, SitePassword, false);
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            if (cameraInSite)
            {
                list.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Hall", "127.0.0.13", 80, null, Hall, 0), new StoredCamera(CameraId.NewId(), "Hall 2", "127.0.0.13", 80, null, Hall, 1) });
                site.Cache.AddOrUpdate(new DeviceConnectionInfo(Hall, "127.0.0.13", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            }

            site.Credentials = new NetworkCredentialsService(users, site.Passwords);
            site.Cameras = new CameraService(list, new CameraListComposer(null, site.Credentials, null), Enumerable.Empty<ICameraSettingHandler>(), session, site.Changes);
            var provider = site.Provider = new ConnectionInfoProvider(site.Cache, new DeviceConnectionInfoConverter(null, null, null));
            site.Converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, In(new UseHttpSetting()));
            var param = new ParamClientWrapper(new ParamClient(), site.Converter);
            var errors = new CameraErrorService(null);
            site.Status = new ConfigurationStatusService(errors, site.Cameras, site.Changes);
            site.Recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), site.Changes, session);
            site.Devices = new DeviceFactory(site.Cache, site.Credentials, null, (serial, credentials) => new Device(serial, credentials));

            var recorders = new CameraCompanion.Devices.Nvr.Authentication.Private.NvrAuthenticationClient(new Axis.Vapix.Recordings.RecordingClient(),
                new CameraCompanion.Wrappers.Vapix.Nvr.Info.Private.NvrInfoClientWrapper(new Axis.Vapix.Nvr.Info.InfoClient(), site.Converter, null), site.Converter);
            var connectivity = new ConnectivityService(new HttpConnectivityClientWrapper(site.Converter, new HttpConnectivityClient()), users, recorders, site.Cache, provider, param, null);
            var ready = new SystemReadyMediator(new MetadataServiceStateMediator());
            ready.NotifySystemReadyChanged(Hall, true); // as the site's metadata stream of the camera reports it
            var rediscovery = new RediscoveryService(null, site.Cache, connectivity, new ShortDelay(), new Common.SystemServices.TimeSource(),
                                                     new SystemReadyService(new TemporaryMetadataService(site.Cameras, null), ready, In(new SystemReadyTimeoutSetting()), new ShortDelay()));
            var monitored = new MonitoredDevices();
            site.Connections = new ConnectionStatusService(monitored, new ConnectivityChecker(monitored, connectivity, rediscovery, site.Devices, site.Recorders),
                                                           site.Changes, errors, new NoStreaming());
            var errorHandler = new ConfigurationErrorHandler(null, site.Cameras, session, null, null);
            site.Configuration = new ConfigurationService(site.Status, errors, new ConfigurationLocker<string>(), site.Cameras, site.Changes, site.Changes, errorHandler, site.Connections,
                new ValidatorService(Enumerable.Empty<IConfigurationValidatorPlugin>(), site.Cameras, errors, site.Status, new ValidationRequestedMediator(site.Status), null),
                site.Changes, site.Changes, site.Recorders, site.Devices, null);
            site.Restarter = new DeviceRestarter(new MaintenanceClientWrapper(new MaintenanceClient(), site.Converter), new ShortDelay(), rediscovery);

            TaskCache<string, T> Tasks<T>() => new TaskCache<string, T>(new Common.SystemServices.TimeSource());
            site.Info = new DeviceInfoCache(new DeviceInfoParser(new VapixParametersParser(In(new ConfigureHdmiSetting()))), Tasks<DeviceInfo>());
            site.Capabilities = new DeviceCapabilitiesCache(new DeviceCapabilitiesParser(new VmdSupportService(In(new MinAcapVmd2()), In(new MinAcapVmd3()), In(new MinAcapVmd4()))),
                                                            Tasks<DeviceCapabilities>());
            site.Firmware = new FirmwareVersionCache(new FirmwareVersionParser(), Tasks<Axis.Web.FirmwareLegacy.FirmwareVersion>());
            var plugin = new ParameterCachePlugin(param, site.Cameras, new ICameraParameterCache[0], new IDeviceParameterCache[] { site.Info, site.Capabilities, site.Firmware });
            site.Refresh = new RefreshDeviceOperation(new CacheRefreshService(new DeviceCacheService(new IDeviceCachePlugin[0]),
                new CameraCacheService(site.Cameras, new ICachePlugin[] { plugin }, new ConfigurationLocker<Camera>()), new RemovingCancellationProvider(site.Changes, site.Changes)));
            site.ProductTypes = new ProductTypeService(session, site.Recorders, site.Info);
            site.Blocking = new BlockingConfigurationOperationService(errorHandler, site.Connections, site.Configuration, new RecordingController(null, null, null), site.Refresh,
                                                                      new OngoingBlockingOperationsService(null, null));
            if (cameraInSite)
            {
                monitored.Add(Hall);
                monitored.Update(Hall, ConnectionStatus.Ok);
                await site.Refresh.RunAsync(site.Devices.Create(Hall));
            }

            return site;
        }

        private T In<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store(stored));
            return setting;
        }

        private sealed class Site
        {
            public DeviceCollectionChangeMediator Changes;
            public DeviceConnectionInfoCache Cache;
            public PasswordService Passwords;
            public SiteSession Session;
            public ConnectionInfoProvider Provider;
            public NetworkCredentialsService Credentials;
            public CameraService Cameras;
            public ToVapixDeviceConverter Converter;
            public ConfigurationStatusService Status;
            public NonCameraDeviceSettingService Recorders;
            public DeviceFactory Devices;
            public ConnectionStatusService Connections;
            public ConfigurationService Configuration;
            public DeviceRestarter Restarter;
            public DeviceInfoCache Info;
            public DeviceCapabilitiesCache Capabilities;
            public FirmwareVersionCache Firmware;
            public RefreshDeviceOperation Refresh;
            public ProductTypeService ProductTypes;
            public BlockingConfigurationOperationService Blocking;
        }

        private sealed class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values;
            public Store(Dictionary<object, object> values) => this.values = values;
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        /// <summary>Waits of the restart and rediscovery steps (seconds to minutes on real devices) cut to a few milliseconds.</summary>
        private sealed class ShortDelay : CameraCompanion.Common.Delay.IDelayService
        {
            public Task WaitAsync(TimeSpan time) => WaitAsync(time, CancellationToken.None);
            public Task WaitAsync(TimeSpan time, CancellationToken ct) => Task.Delay(TimeSpan.FromMilliseconds(Math.Min(time.TotalMilliseconds, 20)), ct);
        }

        // The device library's recorder PoE client, noting the camera's connection status when a port is switched off.
        private sealed class PoeSeenByCamera : IPoeClient
        {
            private readonly ConnectionStatusService connections;
            public PoeSeenByCamera(ConnectionStatusService connections) => this.connections = connections;
            public ConnectionStatus CameraAtSwitchOff { get; private set; }
            public Task<IEnumerable<PortStatus>> GetPortStatusListAsync(Axis.Vapix.VapixDevice device, CancellationToken ct) => new PoeClient().GetPortStatusListAsync(device, ct);

            public Task SetPortModeAsync(Axis.Vapix.VapixDevice device, uint port, bool mode, CancellationToken ct)
            {
                CameraAtSwitchOff = mode ? CameraAtSwitchOff : connections.GetStatus(Hall);
                return new PoeClient().SetPortModeAsync(device, port, mode, ct);
            }
        }

        // The device library's connectivity check as it answers for a camera whose HTTPS certificate the computer does not trust.
        private sealed class UntrustedCertificate : IHttpConnectivityClient
        {
            public Task<HttpConnectivity> GetConnectivityAsync(Axis.Vapix.VapixDevice device, Axis.Vapix.UserGroup userGroup, TimeSpan timeout, CancellationToken ct)
                => Task.FromResult(new HttpConnectivity(false, false, null, false, true));
        }

        // The WPF command manager (Axis.UI): no commands are shown here.
        private sealed class NoRequery : ICommandManagerService
        {
            public void InvalidateRequerySuggested() { }
        }

        private sealed class NoStreaming : CameraCompanion.Media.StreamingSessions.IStreamingSessionService
        {
            public event EventHandler<CameraCompanion.Media.StreamingSessions.StreamingClientConnectedEventArgs> ClientConnected { add { } remove { } }
            public event EventHandler<CameraCompanion.Media.StreamingSessions.StreamingSessionErrorEventArgs> SessionErrorOccurred { add { } remove { } }
            public IPEndPoint GetConnectionEndPoint() => null;
            public void RegisterConnectionPoint(CameraCompanion.Media.StreamingSessions.ConnectionPoint connectionPoint) { }
            public void UnregisterConnectionPoint(CameraCompanion.Media.StreamingSessions.ConnectionPoint connectionPoint) { }
        }

        // The cloud copy of the site: this site is local.
        internal sealed class NothingToSync : CameraCompanion.Sites.InternetSites.IInternetSiteSyncService
        {
            public Task SynchronizeAsync(bool incrementLocalVersion, CancellationToken ct) => Task.CompletedTask;
            public Task<bool> SynchronizeCurrentSiteAsync(bool incrementLocalVersion, CancellationToken ct) => Task.FromResult(false);
            public Task SynchronizeSiteListAsync(CancellationToken ct) => Task.CompletedTask;
            public void SynchronizeCurrentSiteWithLocalInternetSettings() { }
        }
    }
}
