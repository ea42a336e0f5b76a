using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.CrashDebug;
using Axis.Vapix.Maintenance;
using Axis.Vapix.Simulation;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private;
using CameraCompanion.ApplicationWindow.About.Private;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private;
using CameraCompanion.ApplicationWindow.Menu.Private.SystemReport;
using CameraCompanion.ApplicationWindow.Menu.Private.SystemReport.ZipArchive;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus.Private;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Nvr.Private;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.SystemReport.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.UserAccount.Private;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.ConfigurationSheet;
using CameraCompanion.Sites.Private;
using CameraCompanion.Telemetry.Private;
using CameraCompanion.Wrappers.Vapix.CrashDebug.Private;
using CameraCompanion.Wrappers.Vapix.Maintenance.Private;
using Common.FileSystem.Private;
using Common.Telemetry;
using Common.Telemetry.Private;
using Ionic.Zip;
using Telvonex.Telemetry;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>The menu's services as the program joins them: feedback, system report, about, crash dumps, telemetry.</summary>
    public partial class MenuSettingsTests
    {
        private const string CameraSerial = "ACCC8E000011";

        private class Store : Common.Settings.ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();
            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private class UseHttp : Common.Settings.ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        // dxdiag and the event log API exist on Windows only; there each writes its files into the report folder.
        private class WindowsOnlyReports : IDxDiagReport, IEventLogs
        {
            public Task CreateReportAsync(string outputFilePath, CancellationToken ct) => Task.CompletedTask;
            public Task BackupEventLogsAsync(string backupPath, CancellationToken ct) => Task.CompletedTask;
        }

        // The PDF sheet is its own job; here the site's devices give no sheet data.
        private class NoSheet : IConfigurationSheetService
        {
            public Task<SiteConfigurationData> GetConfigurationDataAsync(CancellationToken ct) => throw new ConfigurationSheetException("no sheet data");
            public Task CreateConfigurationSheetAsync(string filePath, SiteConfigurationData data) => Task.CompletedTask;
        }

        private class Site
        {
            public Store Store = new Store();
            public CameraService Cameras;
            public NvrService Recorders;
            public DeviceFactory Devices;
            public ToVapixDeviceConverter Converter;
        }

        /// <summary>A logged-in site holding one simulated camera, with the program's device chain to it.</summary>
        private static Site OneCameraSite()
        {
            SimulatedDevices.Reset();
            var site = new Site();
            T In<T>(T setting) where T : Common.Settings.ISetting { setting.SetSettingsService(site.Store); return setting; }
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            site.Store.WriteSetting(admin, "root");
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Common.Mediating.Private.Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo(CameraSerial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var changes = new DeviceCollectionChangeMediator();
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            site.Cameras = new CameraService(list, new CameraListComposer(null, new NetworkCredentialsService(users, passwords), null),
                Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            site.Cameras.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, CameraSerial, 0) });
            site.Devices = new DeviceFactory(connections, new NetworkCredentialsService(users, passwords), null, (s, c) => new Device(s, c));
            site.Recorders = new NvrService(new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session), site.Devices, session, connections);
            var provider = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            site.Converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, In(new UseHttp()));
            return site;
        }

        private static SystemReportService Reports(Site site, string applicationData, string userData)
        {
            var files = new FileSystemOperations();
            var serverReports = new ServerReportClientWrapper(new ServerReportClient(), site.Converter);
            var windowsOnly = new WindowsOnlyReports();
            return new SystemReportService(site.Cameras, new PathValue(applicationData), new PathValue(userData), () => new ZipArchiveWriter(),
                windowsOnly, new CommandLineReport(files), new CameraServerReport(serverReports, files), windowsOnly, null, new NoSheet(),
                new NvrSystemReportService(serverReports, null, files, site.Recorders));
        }

        private static string NewFolder(string name) =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name + "_" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public async Task SystemReportZipsLogsSettingsAndTheCamerasServerReport()
        {
            var root = NewFolder("ObbeViaReport");
            var data = Directory.CreateDirectory(Path.Combine(root, "data", "DebugLogs")).Parent.FullName;
            var user = Directory.CreateDirectory(Path.Combine(root, "user")).FullName;
            File.WriteAllText(Path.Combine(data, "DebugLogs", "app.log"), "log");
            File.WriteAllText(Path.Combine(user, "UserSettings.xml"), "<Settings/>");
            var zipPath = Path.Combine(root, "report.zip");
            try
            {
                Assert.True(await Reports(OneCameraSite(), data, user).GenerateSystemReportAsync(zipPath, CancellationToken.None, false));

                using (var zip = ZipFile.Read(zipPath))
                {
                    var names = zip.Entries.Where(e => !e.IsDirectory).Select(e => e.FileName).ToList();
                    Assert.Contains("ApplicationData/DebugLogs/app.log", names);
                    Assert.Contains("UserSettings/UserSettings.xml", names);
                    var cameraReport = zip.Entries.Single(e => e.FileName == "CameraLogs/Door_" + CameraSerial + ".txt");
                    using (var reader = new StreamReader(cameraReport.OpenReader()))
                    {
                        Assert.Contains("root.Time.POSIXTimeZone=", reader.ReadToEnd());
                    }
                    // ipconfig/sc are Windows tools: where they cannot run, the report holds why.
                    Assert.Contains(names, n => n.StartsWith("IpConfig/IpConfig."));
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public async Task ErrorFeedbackMailsTheSystemReportToTheMailServerOfTheSetting()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = ReceiveOneMailAsync(listener);
            var root = NewFolder("ObbeViaFeedback");
            var site = OneCameraSite();
            try
            {
                var notSignedIn = new UserService(null, new TokenCredentialsService(In(new TokenCredentialsSetting(), site.Store), new StringProtector(), null));
                var mailServer = new LocalMailServer("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                var sender = new FeedbackSender(Reports(site, root, root), notSignedIn, new MailingService(mailServer, In(new FeedbackMailUser(), site.Store), In(new FeedbackMailPassword(), site.Store)), new FileOperations());

                await sender.SendFeedbackAsync(FeedbackCategory.Error, "Live view stops", CancellationToken.None);

                var text = await received;
                Assert.Contains("[ERROR]", text);
                Assert.Contains("<Not logged in>", text);
                Assert.Contains("server_report.zip", text);
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "server_report.zip")));
            }
            finally
            {
                listener.Stop();
                Directory.Delete(root, true);
            }
        }

        private static T In<T>(T setting, Common.Settings.ISettingsService store) where T : Common.Settings.ISetting
        {
            setting.SetSettingsService(store);
            return setting;
        }

        [Fact]
        public void AboutShowsTheProgramsProductVersion()
        {
            var version = FileVersionInfo.GetVersionInfo((Assembly.GetEntryAssembly() ?? typeof(AboutDialogViewModel).Assembly).Location).ProductVersion;
            var about = new AboutDialogViewModel(new EntryAssemblyPath(), new CameraCompanion.Settings.VersionInfo(), new Common.OS.Private.Shell(() => new Common.OS.Private.ProcessWrapper()), new ProductVersion());

            Assert.Equal("Product version number: " + version, about.VersionNumber);
        }

        // The firmware version cache is filled by the firmware pages; here none is known yet.
        private class NoFirmwareKnown : IFirmwareVersionTreasury
        {
            public Task<FirmwareVersion> TryGetFirmwareVersionAsync(string serialNumber) => Task.FromResult<FirmwareVersion>(null);
        }

        private class NoStreaming : CameraCompanion.Media.StreamingSessions.IStreamingSessionService
        {
            public event EventHandler<CameraCompanion.Media.StreamingSessions.StreamingClientConnectedEventArgs> ClientConnected { add { } remove { } }
            public event EventHandler<CameraCompanion.Media.StreamingSessions.StreamingSessionErrorEventArgs> SessionErrorOccurred { add { } remove { } }
            public IPEndPoint GetConnectionEndPoint() => null;
            public void RegisterConnectionPoint(CameraCompanion.Media.StreamingSessions.ConnectionPoint connectionPoint) { }
            public void UnregisterConnectionPoint(CameraCompanion.Media.StreamingSessions.ConnectionPoint connectionPoint) { }
        }

        [Fact]
        public async Task ACrashOfAConnectedDeviceIsSavedAsOneDump()
        {
            var site = OneCameraSite();
            var monitored = new MonitoredDevices();
            monitored.Add(CameraSerial);
            var status = new ConnectionStatusService(monitored, null, null, new CameraErrorService(null), new NoStreaming());
            var dumps = Path.Combine(Path.GetTempPath(), "ACC_device_dumps");
            var before = Directory.Exists(dumps) ? Directory.GetFiles(dumps) : new string[0];
            var crashes = new CrashService(site.Devices, new NoFirmwareKnown(), new DebugClientWrapper(new DebugClient(), site.Converter),
                new ProcessDumpSaver(new Common.SystemServices.TimeSource(), new StreamSaver()));
            List<string> saved = null;
            using (var listener = new CrashListener(CameraSerial, crashes, status))
            {
                listener.Start();
                monitored.Update(CameraSerial, ConnectionStatus.Ok);
                SimulatedCrashes.Crash(CameraSerial);
                for (var i = 0; i < 50 && (saved == null || saved.Count == 0); i++)
                {
                    await Task.Delay(100);
                    saved = Directory.Exists(dumps) ? Directory.GetFiles(dumps, CameraSerial + "_*.lzo").Except(before).ToList() : new List<string>();
                }

                monitored.Update(CameraSerial, ConnectionStatus.NoContact);
            }

            try
            {
                // The listener waits for the next crash rather than saving again.
                Assert.Contains("Crash recorded.", File.ReadAllText(saved.Single()));
            }
            finally
            {
                saved.ForEach(File.Delete);
            }
        }

        [Fact]
        public void CustomizedSettingsAreTrackedWhenTheProgramStops()
        {
            var store = new Store();
            var telemetry = new TelemetryInstance(new TelemetryContext(new SystemInformationService(), new ProductVersionProvider(), new TrackIdProvider(new Common.OS.Private.RegistryReader()), new SessionIdProvider()))
            {
                FilePath = Path.Combine(Path.GetTempPath(), "telemetry_" + Guid.NewGuid().ToString("N") + ".log")
            };
            new Track(telemetry, In(new SendTelemetry(), store), new Screenless(), new English());
            var startInFullScreen = In(new StartInFullScreenSetting(), store);
            startInFullScreen.Value = true;
            var tracker = new CustomizedSettingsTracker(In(new ForceSoftwareRendering(), store), startInFullScreen,
                In(new SequenceItemDurationSetting(), store), In(new OpenSnapshotFolderSetting(), store), In(new HardwareDecodingSettings(), store),
                In(new OpenExportFolderSetting(), store), In(new ExportFormatSetting(), store));

            tracker.Start();
            Assert.Empty(telemetry.PendingItems);
            tracker.Dispose();

            var item = telemetry.PendingItems.Single();
            Assert.Equal(TelemetryLabelStringConverter.GetString(TelemetryLabel.ConfigurationCustomized), item.Label);
            Assert.Equal("True", item.Properties["Autostart in split view"]);
        }

        // The help viewer window is WPF; here the page it would open is kept.
        private class HelpViewerPage : Common.Help.Private.IHelpLauncherService
        {
            public Uri Page;
            public void ShowHelp(Axis.UI.Controls.HelpViewer.HelpDialogParameters parameters) => Page = parameters.HelpPage;
        }

        [Fact]
        public void SignInHelpOpensTheAccountSignInPage()
        {
            var viewer = new HelpViewerPage();
            new Common.Help.Private.HelpService(new English(), new EntryAssemblyPath(), viewer).ShowHelp(null, Common.Help.HelpId.SignInDialog);

            Assert.EndsWith("/en/help/user_account_dialog.html", viewer.Page.AbsolutePath);
        }

        // The system information service reads the screens through WinForms, which needs a display under Mono.
        private class Screenless : ISystemInformationService
        {
            public string GetOperatingSystem() => "Windows";
            public string GetSystemType() => "64-bit";
            public string GetOperatingSystemLanguage() => "en";
            public string GetCpu() => "cpu";
            public int GetRamSizeGB() => 8;
            public string GetGpu() => "gpu";
            public string GetGpuDriverVersion() => "1";
            public int GetNumberOfScreens() => 1;
            public string GetHighestResolution() => "1920x1080";
        }
    }
}
