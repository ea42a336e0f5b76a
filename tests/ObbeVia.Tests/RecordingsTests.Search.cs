namespace ObbeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Recordings;
    using Axis.Vapix.Simulation;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.ErrorStatus;
    using CameraCompanion.Cameras.ErrorStatus.Private;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.DeviceConnection.Private;
    using CameraCompanion.Devices.Private;
    using System.Drawing;
    using CameraCompanion.Recordings;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
    using CameraCompanion.Wrappers.Vapix.Param;
    using CameraCompanion.Recordings.Private;
    using CameraCompanion.Recordings.RecordedVideoProvider.Private;
    using CameraCompanion.Recordings.Timeline;
    using CameraCompanion.SecurityMode;
    using CameraCompanion.Settings;
    using Common.Settings;
    using Xunit;

    /// <summary>The recording search (RecordingSearchService) on the simulated cameras.</summary>
    public partial class RecordingsSearchTests
    {
        private static readonly NetworkCredential Root = new NetworkCredential("root", "pass");
        private readonly List<Camera> cameras = new List<Camera>();
        private readonly DeviceConnectionInfoCache connections = new DeviceConnectionInfoCache();
        private readonly CameraErrorService errors = new CameraErrorService(null);
        private readonly MonitoredDevices monitored = new MonitoredDevices();
        private ConnectionStatusService status;

        private Camera AddCamera(string serial, string address, uint view = 0)
        {
            connections.AddOrUpdate(new DeviceConnectionInfo(serial, address, new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https)));
            var camera = new Camera(CameraId.NewId(), serial, serial, Root, view);
            cameras.Add(camera);
            return camera;
        }

        /// <summary>The search service joined as the program joins it; the camera list, signed-in credentials, streaming and the camera clock are small stand-ins.</summary>
        private RecordingSearchService Service()
        {
            var converter = Converter();
            var factory = new DeviceFactory(connections, new Credentials(), null, (serial, credential) => new Device(serial, credential));
            var provider = new RecordedVideoProviderService(new CameraCompanion.Sites.Private.NorraRia.ConnectSiteService(new SiteName(), new CameraCompanion.Sites.Private.SiteNameHelper(), new CameraCompanion.Sites.Private.NorraRia.ConnectSiteListSettingService(), null, null, null), null, new CameraCompanion.Devices.CollectionChanges.Private.DeviceCollectionChangeMediator(), factory);
            status = new ConnectionStatusService(monitored, null, null, errors, new NoStreaming());
            return new RecordingSearchService(new CameraList(cameras), new RecordingClient(), new Common.SystemServices.TimeSource(), With(new CameraContinuousActionRuleName()), With(new CameraMotionActionRuleName()),
                With(new CameraLowQualityActionRuleName()), new TimeDifferenceHelper(new Common.SystemServices.TimeSource(), new CameraProduct(), new CameraClock()), converter, errors, status, connections, provider, null);
        }

        private ToVapixDeviceConverter Converter()
            => new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null))), null, With(new UseHttp()));

        private static async Task<IDictionary<CameraId, RecordingSearchResult>> SearchAsync(RecordingSearchService service, DateTimeInterval interval)
        {
            SearchStartedEventArgs started = null;
            service.SearchStarted += (s, e) => started = e;
            service.Search(interval, CancellationToken.None);
            var results = new Dictionary<CameraId, RecordingSearchResult>();
            foreach (var task in started.SearchTasks)
            {
                results[task.Key] = await task.Value;
            }

            return results;
        }

        private static DateTimeInterval Yesterday => new DateTimeInterval(DateTime.UtcNow.Date.AddDays(-1), DateTime.UtcNow.Date);

        [Fact]
        public async Task ASearchFindsEachCamerasRecordingsOfTheDay()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var door = AddCamera("ACCC8E000011", "127.0.0.11");
            // The two-view camera, given the site's password, records each view on its SD card by that view's rule, as the wizard sets it up.
            SimulatedDevices.TryFind("127.0.0.13").FindUser("root").Password = Root.Password;
            var rules = new[] { 1, 2 }.Select(view => RecordingHistory.Motion("127.0.0.13", view: view)).ToList();
            var hall = new[] { 0u, 1u }.Select(index => AddCamera("ACCC8E000013", "127.0.0.13", index)).ToList();
            var listed = (await new RecordingClient().ListRecordingsAsync(new Axis.Vapix.VapixDevice("127.0.0.11", 80, Root), new SearchOptions(startTime: Yesterday.Start, endTime: Yesterday.End), CancellationToken.None)).ToList();

            var results = await SearchAsync(Service(), Yesterday);
            var result = results[door.Id];

            Assert.Equal(SearchResultType.Ok, result.ResultType);
            Assert.Equal(listed.Select(r => r.RecordingId), result.FoundRecordings.Select(r => r.RecordingId));
            Assert.All(result.FoundRecordings, r => Assert.Equal((RecordingCategory.Motion, 25f), (r.RecordingCategory, (float)Math.Round(r.FrameRate))));
            // Each view lists its own rule's recordings only (a recording id ends with its rule's id).
            Assert.Equal(new[] { "_" + rules[0], "_" + rules[1] }, hall.Select(view => string.Join(",", results[view.Id].FoundRecordings.Select(r => r.RecordingId.Substring(r.RecordingId.LastIndexOf('_'))).Distinct())));
        }

        [Fact]
        public async Task RefusedCredentialsAndLostContactGiveTheirResultsAndKeepTheOtherCamerasSearch()
        {
            SimulatedDevices.Reset();
            // The camera's root password was changed on the camera itself, so the signed-in credentials are refused.
            SimulatedDevices.TryFind("127.0.0.11").FindUser("root").Password = "changed";
            var refused = AddCamera("ACCC8E000011", "127.0.0.11");
            var gone = AddCamera("ACCC8E000099", "127.0.0.99");
            var fine = AddCamera("ACCC8E000012", "127.0.0.12");
            RecordingHistory.Motion("127.0.0.12");

            var results = await SearchAsync(Service(), Yesterday);

            Assert.Equal((SearchResultType.CameraError, SearchResultType.NoContact, SearchResultType.Ok), (results[refused.Id].ResultType, results[gone.Id].ResultType, results[fine.Id].ResultType));
            Assert.Equal((CameraErrorStatus.Unhandled, CameraErrorStatus.None), (errors.GetStatus(refused), errors.GetStatus(gone)));
            Assert.NotEmpty(results[fine.Id].FoundRecordings);
        }

        [Fact]
        public async Task ACameraInMaintenanceIsLeftOutAndAFutureIntervalIsNotAsked()
        {
            SimulatedDevices.Reset();
            var busy = AddCamera("ACCC8E000011", "127.0.0.11");
            var other = AddCamera("ACCC8E000099", "127.0.0.99");
            var service = Service();
            monitored.Add(busy.SerialNumber);
            status.EnableMaintenanceMode(busy.SerialNumber);

            var results = await SearchAsync(service, new DateTimeInterval(DateTime.UtcNow.AddDays(1), DateTime.UtcNow.AddDays(2)));

            Assert.Equal(new[] { other.Id }, results.Keys);
            Assert.Equal((SearchResultType.Ok, 0), (results[other.Id].ResultType, results[other.Id].FoundRecordings.Count));
        }

        [Fact]
        public async Task Vmd1WindowsAreWrittenAsMotionParametersAndReadBackWithTheirPreset()
        {
            SimulatedDevices.Reset();
            var camera = AddCamera("ACCC8E000011", "127.0.0.11");
            var presets = new PredefinedVideoMotionSensitivities();
            var service = new MotionDetectionService(new MotionDetectionRequestBuilder(), new ParamClientWrapper(new Axis.Vapix.Param.ParamClient(), Converter()), With(new CameraMotionDetectionWindowName()),
                presets, new VideoMotionSensitivityHandler(presets), With(new CameraExcludeMotionDetectionWindowName()), Converter());
            var include = new Rectangle(500, 600, 8000, 8500);
            var exclude = new Rectangle(1000, 1000, 2000, 1500);

            await service.SetVmdConfigurationAsync(camera, new Vmd1Configuration(include, exclude, MotionDetectionSensitivity.High), CancellationToken.None);
            var read = await service.GetVmdConfigurationAsync(camera, CancellationToken.None);
            await service.SetVmdConfigurationAsync(camera, new Vmd1Configuration(include, Rectangle.Empty, MotionDetectionSensitivity.Low), CancellationToken.None);
            var changed = await service.GetVmdConfigurationAsync(camera, CancellationToken.None);

            Assert.Equal((include, exclude, MotionDetectionSensitivity.High), (read.IncludeWindow, read.ExcludeWindow, read.Sensitivity));
            Assert.Equal((include, Rectangle.Empty, MotionDetectionSensitivity.Low), (changed.IncludeWindow, changed.ExcludeWindow, changed.Sensitivity));
        }

        private static T With<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store());
            return setting;
        }

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private class SiteName : ProductSetting<string>, CameraCompanion.Sites.Private.IDefaultSiteName
        {
            public SiteName() : base("Site") { }
        }

        private class Store : ISettingsService
        {
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) { }
        }

        private class Credentials : CameraCompanion.Sites.Access.INetworkCredentialsService
        {
            public NetworkCredential GetCurrentUserCredentials() => Root;
        }

        private class CameraProduct : IProductTypeService
        {
            public Task<CameraCompanion.Devices.ProductInfo.ProductType> GetAsync(string serialNumber) => Task.FromResult(CameraCompanion.Devices.ProductInfo.ProductType.Camera);
        }

        /// <summary>The camera's clock (that service is not built yet): the simulated cameras keep this machine's time.</summary>
        private class CameraClock : CameraCompanion.Devices.TimeSettings.IDateTimeService
        {
            public Task<CameraCompanion.Common.Service.ClientResponse<DateTime>> GetDateTimeAsync(Device device, CameraCompanion.Devices.ProductInfo.ProductType productType, CancellationToken ct)
                => Task.FromResult(new CameraCompanion.Common.Service.ClientResponse<DateTime>(DateTime.Now));

            public Task<bool> SetDateTimeAsync(Device device, CameraCompanion.Devices.ProductInfo.ProductType productType, DateTime dateTime, CancellationToken ct, bool setLocalDateTime = false) => throw new NotSupportedException();
        }

        private class NoStreaming : CameraCompanion.Media.StreamingSessions.IStreamingSessionService
        {
            public event EventHandler<CameraCompanion.Media.StreamingSessions.StreamingClientConnectedEventArgs> ClientConnected { add { } remove { } }

            public event EventHandler<CameraCompanion.Media.StreamingSessions.StreamingSessionErrorEventArgs> SessionErrorOccurred { add { } remove { } }

            public IPEndPoint GetConnectionEndPoint() => null;

            public void RegisterConnectionPoint(CameraCompanion.Media.StreamingSessions.ConnectionPoint connectionPoint) { }

            public void UnregisterConnectionPoint(CameraCompanion.Media.StreamingSessions.ConnectionPoint connectionPoint) { }
        }

        /// <summary>The cameras of the open site (the site's stored list is outside this job).</summary>
        private class CameraList : ICameraService
        {
            private readonly List<Camera> cameras;

            public CameraList(List<Camera> cameras) => this.cameras = cameras;

            public IReadOnlyCollection<Camera> Cameras => cameras;

            public IReadOnlyCollection<Device> Devices => throw new NotSupportedException();
            public IReadOnlyCollection<Camera> GetCamerasForDevice(string deviceSerialNumber) => throw new NotSupportedException();
            public IReadOnlyCollection<Camera> GetCamerasForDevice(Device device) => throw new NotSupportedException();
            public IReadOnlyCollection<Camera> GetCamerasForDevice(CameraId cameraId) => throw new NotSupportedException();
            public Camera TryGetCamera(CameraId id) => throw new NotSupportedException();
            public Camera TryGetCamera(string deviceSerialNumber, uint videoSourceIndex) => throw new NotSupportedException();
            public bool TryGetCamera(CameraId id, out Camera camera) => throw new NotSupportedException();
            public Device TryGetDevice(string serialNumber) => throw new NotSupportedException();
            public bool TryGetDevice(string serialNumber, out Device device) => throw new NotSupportedException();
            public bool TryGetDevice(CameraId cameraId, out Device device) => throw new NotSupportedException();
            public void AddRange(IEnumerable<StoredCamera> camerasToAdd) => throw new NotSupportedException();
            public void Remove(CameraId id) => throw new NotSupportedException();
            public void NotifyPasswordChanged(CameraId id, string newPassword) => throw new NotSupportedException();
            public Task ReorderCamerasAsync(IEnumerable<Camera> cameras) => throw new NotSupportedException();
        }
    }
}
