namespace ObbeVia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using Axis.MediaStreaming;
    using Axis.Vapix;
    using Axis.Vapix.Recordings;
    using Axis.Vapix.Simulation;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.ErrorStatus.Private;
    using CameraCompanion.Cameras.Private;
    using CameraCompanion.Common.Net.Private;
    using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.CollectionChanges.Private;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.DeviceConnection.Private;
    using CameraCompanion.Devices.Storage.Private;
    using CameraCompanion.Devices.TiltOrientations.Private;
    using CameraCompanion.Media.Streaming;
    using CameraCompanion.Media.Streaming.Private;
    using CameraCompanion.Media.StreamProfiles.Private;
    using CameraCompanion.Recordings;
    using CameraCompanion.Recordings.Export.Private.RecordingExport;
    using CameraCompanion.Recordings.Export.Private.RecordingExport.Private;
    using CameraCompanion.Recordings.Playback.Scheduling;
    using CameraCompanion.Recordings.RecordedVideoProvider.Private;
    using CameraCompanion.SecurityMode;
    using CameraCompanion.Settings;
    using CameraCompanion.Sites.Private;
    using CameraCompanion.Sites.Private.NorraRia;
    using Common.FileSystem.Private;
    using Common.Net;
    using Common.OS.Private;
    using Common.Settings;
    using Xunit;

    /// <summary>
    /// Export: a span of the simulated camera's recording read through the program's filter thread provider and written by
    /// the ASF writer through the file writer stand-in. The file player the export copies beside the files is the maker's
    /// program, not part of this build, so the test's exporter copies none.
    /// </summary>
    public partial class RecordingsExportTests
    {
        private const string Serial = "ACCC8E000011";
        private static readonly Camera Cam = new Camera(CameraId.NewId(), "Door", Serial, new NetworkCredential("root", "pass"), 0);

        [Fact]
        public async Task ASpanOfARecordingIsExportedToAFileHoldingItsFrames()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.18", camera: Serial);
            var clip = await ClipAsync(2, "127.0.0.18");
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var progress = new List<double>();

            var result = await Service(recorder: "ACCC8E000098").ExportRecordingsAsync(new Dictionary<Camera, IList<RecordingClip>> { [Cam] = new[] { clip } },
                folder, "secret", new Axis.Core.Threading.Progress<double>(progress.Add));

            Assert.Equal(ExportResult.AllExportsSuccessful, result);
            var file = Assert.Single(Directory.GetFiles(folder));
            Assert.Equal(".asf", Path.GetExtension(file));
            var bytes = System.IO.File.ReadAllBytes(file);
            var text = Encoding.ASCII.GetString(bytes);
            Assert.StartsWith("AXFW", text);
            Assert.Contains("video/H264", text);
            Assert.Contains("Axis/CameraName=Door", text);
            Assert.DoesNotContain("Axis/IsFisheye", text);
            Assert.Contains("Signed=True", text);
            // 30 frames per second of 1920x1080/20 bytes each (the recorder holds the camera's recording at the camera's largest resolution).
            Assert.InRange(bytes.Length, 60 * 103680, 61 * 103680 + 4096);
            Assert.InRange(progress.Last(), 0.95, 1.0); // media time from the first to the last frame
        }

        [Fact]
        public async Task AnotherExportOfTheSameSpanGoesToANewFileInTheChosenFormat()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var clip = await ClipAsync(1);
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var export = new Dictionary<Camera, IList<RecordingClip>> { [Cam] = new[] { clip } };

            await Service().ExportRecordingsAsync(export, folder, null);
            await Service(ExportFormat.Mp4).ExportRecordingsAsync(export, folder, null);

            // File names are made unique without their extensions; the MP4 file is unsigned and has no attributes.
            var mp4 = Assert.Single(Directory.GetFiles(folder, "*.mp4"));
            Assert.Equal(Path.GetFileNameWithoutExtension(Assert.Single(Directory.GetFiles(folder, "*.asf"))) + " (1)", Path.GetFileNameWithoutExtension(mp4));
            Assert.InRange(new FileInfo(mp4).Length, 30 * 103680, 31 * 103680 + 1024);
            Assert.EndsWith("Signed=False", Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(mp4)));
        }

        [Fact]
        public void AMediaTypeFrameSentAgainDuringAnExportIsAccepted()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
            var writer = new MediaFileWriter(new FileAttributesWriter());
            var mediaType = new MediaFrame(MajorFormat.MediaType, DateTime.UtcNow, Encoding.ASCII.GetBytes("video/H264\n"));
            writer.Start(ExportFormat.Mp4, path, false);

            writer.WriteMediaFrame(mediaType);
            writer.WriteMediaFrame(mediaType);
            writer.WriteMediaFrame(new MediaFrame(MajorFormat.Video, DateTime.UtcNow, new byte[10], true));
            writer.Stop();

            Assert.StartsWith("AXFW", Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(path)));
        }

        [Fact]
        public async Task ACanceledExportWritesNoFile()
        {
            SimulatedDevices.Reset();
            RecordingHistory.Motion("127.0.0.11");
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

            var result = await Service().ExportRecordingsAsync(new Dictionary<Camera, IList<RecordingClip>> { [Cam] = new[] { await ClipAsync(1) } },
                folder, null, null, new System.Threading.CancellationToken(true));

            Assert.Equal(ExportResult.Canceled, result);
            Assert.Empty(Directory.GetFiles(folder, "*.asf"));
        }

        private static async Task<RecordingClip> ClipAsync(int seconds, string address = "127.0.0.11")
        {
            var r = (await new RecordingClient().ListRecordingsAsync(new VapixDevice(address, 80, Cam.Credentials), new SearchOptions(), default)).First();
            var recording = new Recording(r.RecordingId, r.DiskId, r.VideoInfo.Width, r.VideoInfo.Height, 30f, r.StartTime.Value, r.StopTime.Value,
                RecordingCategory.Continuous, r.Status, r.Locked);
            var start = r.StartTime.Value.AddSeconds(10);
            return new RecordingClip(recording, start, start.AddSeconds(seconds));
        }

        private static RecordingExportService Service(ExportFormat exportFormat = ExportFormat.Asf, TiltOrientationCache tiltOrientations = null, string recorder = null)
        {
            var store = new Store();
            T In<T>(T setting) where T : ISetting { setting.SetSettingsService(store); return setting; }
            var openFolder = In(new OpenExportFolderSetting());
            store.WriteSetting(openFolder, false);
            var format = In(new ExportFormatSetting());
            store.WriteSetting(format, new ExportFormatSerializable { ExportFormat = exportFormat });

            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            connections.AddOrUpdate(new DeviceConnectionInfo(FisheyeSerial, "127.0.0.14", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000098", "127.0.0.18", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var connectionInfo = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            // No site is open, so the camera stores its own video and has no selected storage, unless a recorder was named to
            // provide its recordings, as the wizard's install names the recorder it puts the camera on.
            var storage = new RecordedVideoProviderService(new ConnectSiteService(new DefaultSiteName(), new SiteNameHelper(), new ConnectSiteListSettingService(), null, null, null), null, new DeviceCollectionChangeMediator(), null);
            if (recorder != null)
            {
                storage.AddOrUpdate(Serial, recorder);
            }

            var threads = new FilterThreadProvider(In(new MediaStreamingConfigurationSetting()), () => new RtspUrlBuilder(connections, connectionInfo, new TunnelAddressHandler(), storage),
                new UserAgentConfiguration(new ProductVersion()), connectionInfo, () => new AudioDiscarder(new AxisMediaTypeService()),
                new TunnelAddressHandler(), new HttpsCertificateValidationService(null, null));
            var profiles = new StreamProfilesCache(null, null, null, null, null);
            var writers = new FileWriterFactory(p => new AsfWriter(p, new MediaFileWriter(new FileAttributesWriter())), p => new Mp4Writer(p, new MediaFileWriter(new FileAttributesWriter())));
            var sessions = new FilterThreadSessionHelper(tiltOrientations ?? new TiltOrientationCache(), writers, thread => new FilterChainRunner(thread), threads, profiles, format);
            var cameras = new CameraService(null, null, null, new SiteSession(null, null, null), null);
            return new RecordingExportService(p => new CameraCompanion.Recordings.Export.Private.RecordingExport.Private.File(p), new NoPlayer(), new Shell(null),
                new FileSystemOperations(), openFolder, format, new CameraErrorService(null), profiles,
                new ExportGroupService(new SelectedStorageService(null, cameras, null, null, null, null, null, null)), sessions);
        }

        private class NoPlayer : IFilePlayerExporter
        {
            public Task<bool> CopyFilePlayerAsync(string destinationFolder) => Task.FromResult(true);

            public void CleanupDestinationFolder(string destinationFolder) { }
        }

        private class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }
    }
}
