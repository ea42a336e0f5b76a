using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Axis.MediaStreaming;
using Axis.Vapix;
using Axis.Vapix.Ptz;
using Axis.Vapix.Simulation;
using StreamProfileClient = Axis.Vapix.StreamProfiles.StreamProfileClient;
using ImageClient = Axis.Vapix.Image.ImageClient;
using CameraCompanion.Wrappers.Vapix.Image.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamProfiles.Private;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Wrappers.Vapix.StreamProfiles.Private;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.LiveView.DoorStation;
using CameraCompanion.LiveView.DoorStation.Private;
using CameraCompanion.LiveView.MechanicalPtz;
using CameraCompanion.LiveView.MechanicalPtz.Private;
using CameraCompanion.Metadata.CallStateNotification.Private;
using CameraCompanion.Metadata.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using Common.Settings;
using Xunit;

// The simulated devices are one in-memory state that DevicesTests resets and tests here change: classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public partial class LiveViewTests
{
    private const string Serial = "ACCC8E000013";

    private class Store : ISettingsService
    {
        private readonly Dictionary<object, object> values = new Dictionary<object, object>();

        public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

        public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
    }

    private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
    {
        public UseHttp() : base(false) => SetSettingsService(new Store());
    }

    /// <summary>The call window is WPF, which does not load under mono: only the request to show it is recorded.</summary>
    private class WindowService : IDoorStationWindowService
    {
        public List<string> Shown { get; } = new List<string>();

        public void ShowDoorStationWindow(string serialNumber) => Shown.Add(serialNumber);
    }

    private static ToVapixDeviceConverter Converter(string serial, string address)
    {
        var cache = new DeviceConnectionInfoCache();
        cache.AddOrUpdate(new DeviceConnectionInfo(serial, address, new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https)));
        var provider = new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null)));
        return new ToVapixDeviceConverter(provider, null, new UseHttp());
    }

    private static PtzService Ptz(string serial = Serial, string address = "127.0.0.13") => new PtzService(new PtzClient(), Converter(serial, address));

    [Fact]
    public async Task SnapshotOfTheCameraComesAsJpegOfTheAskedResolution()
    {
        var converter = Converter("ACCC8E000012", "127.0.0.12");
        var wrapper = new ImageClientWrapper(new ImageClient(), converter);
        var source = await converter.ToVapixVideoSourceAsync(new CameraCompanion.Devices.Device("ACCC8E000012", new NetworkCredential("root", "pass")), 0);

        using (var image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(await wrapper.GetSnapshotAsync(source, false, CancellationToken.None, "1280x720"))))
        {
            Assert.Equal((1280, 720, System.Drawing.Imaging.ImageFormat.Jpeg.Guid), (image.Width, image.Height, image.RawFormat.Guid));
        }

        await Assert.ThrowsAsync<VapixProtocolException>(() => wrapper.GetSnapshotAsync(source, false, CancellationToken.None, "800x600"));
    }

    [Fact]
    public async Task StreamProfilesCreatedOnTheCameraAreReadBack()
    {
        var service = new StreamProfileServiceV2(new StreamProfileClientWrapper(new StreamProfileClient(), Converter("ACCC8E000012", "127.0.0.12")));
        var device = new CameraCompanion.Devices.Device("ACCC8E000012", new NetworkCredential("root", "pass"));
        var name = "ACC_Continuous_" + Guid.NewGuid().ToString("N");
        var profile = new StreamProfile(name, "", "Continuous recording", 15, new Resolution(1280, 720), "h264", null);

        await service.CreateStreamProfilesAsync(device, new[] { profile }, CancellationToken.None);
        var read = await service.TryGetStreamProfileAsync(device, name, CancellationToken.None);

        Assert.Equal(("Continuous recording", 15, 1280, 720, "h264"), (read.Description, read.FrameRate, read.VideoResolution.Width, read.VideoResolution.Height, read.VideoEncoding));
        Assert.Contains(name, (await service.GetStreamProfilesContainingNamesAsync(device, new[] { "ACC_" }, CancellationToken.None)).Select(p => p.Name));
        await Assert.ThrowsAsync<VapixProtocolException>(() => service.CreateStreamProfilesAsync(device, new[] { profile }, CancellationToken.None));

        // The live stream asks the camera for that profile by name (the builder the filter thread provider uses).
        var connections = new DeviceConnectionInfoCache();
        connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000012", "127.0.0.12", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
        var url = await new RtspUrlBuilder(connections, null, null, null).CreateLiveUrlAsync("ACCC8E000012", 0, new LiveMediaConfiguration(read, audioDisabled: true));
        Assert.Equal($"rtsp://127.0.0.12:80/axis-media/media.amp?camera=1&device=ACCC8E000012&audio=0&streamprofile={name}", url.ToString());
    }

    private static PtzDevice Device(string password = "secret") => new PtzDevice(CameraId.NewId(), Serial, new NetworkCredential("root", password), 0);

    [Fact]
    public async Task PtzMovesJoystickSpeedsAndPresetsReachTheCamera()
    {
        // The simulated Q3819-PVE has pan/tilt, zoom and a preset named Gate at pan 45 (SimulatedDevices.json).
        var camera = SimulatedDevices.TryFindBySerialNumber(Serial);
        var ptz = Ptz();

        await ptz.MoveAsync(Device(), PtzDirection.Home);
        await ptz.MoveAsync(Device(), PtzDirection.UpRight);
        Assert.Equal("10", camera.GetParameter("PTZ.Position.S0.Pan"));
        Assert.Equal("10", camera.GetParameter("PTZ.Position.S0.Tilt"));
        await ptz.ContinuousPanTiltMoveAsync(Device(), -30, 5, CancellationToken.None);
        await ptz.ContinuousZoomAsync(Device(), 20, CancellationToken.None);
        Assert.Equal("-30", camera.GetParameter("PTZ.Move.S0.PanSpeed"));
        Assert.Equal("20", camera.GetParameter("PTZ.Move.S0.ZoomSpeed"));
        Assert.Equal(new[] { "Gate" }, await ptz.GetPresetNamesAsync(Device()));
        await ptz.GotoPresetAsync(Device(), "Gate");
        Assert.Equal("45", camera.GetParameter("PTZ.Position.S0.Pan"));
    }

    [Fact]
    public async Task PtzRefusesWrongCredentialsAndCamerasWithoutPanTilt()
    {
        await Assert.ThrowsAsync<InvalidCredentialsException>(() => Ptz().MoveAsync(Device("wrong"), PtzDirection.Left));
        var fixedCamera = new PtzDevice(CameraId.NewId(), "ACCC8E000012", new NetworkCredential("root", "pass"), 0);
        await Assert.ThrowsAsync<VapixProtocolException>(() => Ptz("ACCC8E000012", "127.0.0.12").ContinuousPanTiltMoveAsync(fixedCamera, 1, 1, CancellationToken.None));
    }

    [Fact]
    public void DoorStationCallEventsOpenTheCallWindowAndReachSubscribers()
    {
        var window = new WindowService();
        var mediator = new CallStateMediator(window);
        var receiver = new MetadataReceiver("ACCC8E000077", new MetadataEventParser(), new IMetaDataEventProcessor[] { new CallEventProcessor(mediator) });
        var states = new List<CallState>();
        using (mediator.CallStateChanged.Subscribe(n => states.Add(n.NewCallState)))
        {
            foreach (var state in new[] { "Calling", "Active", "Idle" })
            {
                var xml = "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\"><tt:Event><wsnt:NotificationMessage>" +
                          "<wsnt:Topic>tnsaxis:Call/State</wsnt:Topic><wsnt:Message><tt:Message UtcTime=\"2026-01-01T10:00:00.000Z\" PropertyOperation=\"Changed\">" +
                          $"<tt:Source></tt:Source><tt:Key></tt:Key><tt:Data><tt:SimpleItem Name=\"CallState\" Value=\"{state}\"/></tt:Data></tt:Message></wsnt:Message></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>";
                receiver.Write(new MediaFrame(MajorFormat.Metadata, DateTime.UtcNow, Encoding.ASCII.GetBytes(xml)));
            }
        }

        Assert.Equal(new List<CallState> { CallState.IncomingCall, CallState.OngoingCall, CallState.NoCall }, states);
        Assert.Equal(new[] { "ACCC8E000077" }, window.Shown);
    }

    [Fact]
    public void CallNotifierRaisesFirstCallAndNoMoreCallsOnce()
    {
        var notifier = new DoorStationCallNotifier();
        var raised = new List<string>();
        notifier.FirstCall += (s, e) => raised.Add("first");
        notifier.NoMoreCalls += (s, e) => raised.Add("none");

        notifier.NotifyCallAnswered("A");
        notifier.NotifyCallAnswered("B");
        notifier.NotifyCallEnded("A");
        notifier.NotifyCallEnded("B");

        Assert.Equal(new[] { "first", "none" }, raised);
    }
}
