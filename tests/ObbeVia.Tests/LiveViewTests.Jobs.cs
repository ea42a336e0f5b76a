using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Axis.RemoteAccess.Connection;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using Axis.Vapix.LightControl;
using Axis.Vapix.Simulation;
using Axis.Vapix.ActionRules;
using Axis.Vapix.ActionRules.Actions.V1;
using CameraCompanion.Devices.ActionRules.CustomAction.Private;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.LiveView.CustomActions.Private;
using CameraCompanion.LiveView.DoorStation.Private;
using CameraCompanion.Metadata.VirtualInputStateNotification.Private;
using CameraCompanion.Wrappers.Vapix.ActionRules.Private;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.LiveView.Light.Private;
using CameraCompanion.LiveView.Private;
using CameraCompanion.LiveView.Thumbnails.Private;
using CameraCompanion.Media.Status.Private;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.Video.Private;
using CameraCompanion.Media.ViewModes.Private;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using Xunit;

public partial class LiveViewTests
{
    /// <summary>Device parameters of a single-view camera (read from the device in the program).</summary>
    private class SingleView : IDeviceInfoCache
    {
        public Task<DeviceInfo> GetDeviceInfoAsync(string serialNumber) => Task.FromResult(new DeviceInfo("M3106", false, false, 1, "1", CameraCompanion.Devices.ProductInfo.ProductType.Camera));
        public Task<DeviceInfo> GetDeviceInfoAsync(CameraCompanion.Devices.Device device) => GetDeviceInfoAsync(device.SerialNumber);
    }

    /// <summary>Capabilities as the device's parameters give them (read by the capabilities cache in the program).</summary>
    private class WithLight : IDeviceCapabilitiesCache
    {
        public Task<DeviceCapabilities> GetDeviceCapabilitiesAsync(string serialNumber) => Task.FromResult(new DeviceCapabilities(hasLightSupport: true));
    }

    /// <summary>The device's action rules as the (refreshed) action rule cache holds them.</summary>
    private class DeviceRules : CameraCompanion.Recordings.ActionRules.IActionRuleCache
    {
        public ActionRuleClientWrapper Wrapper { get; set; }
        public Camera Camera { get; set; }
        public Task<IReadOnlyCollection<ActionRule>> GetActionRulesAsync(string serialNumber) => Wrapper.ListActionRulesAsync(Camera.Device, CancellationToken.None);
    }

    private class Dispatcher : Axis.UI.UIDispatcher.IDispatcherService
    {
        public void BeginDispatchOnUIThread(Action action) => action();
        public void DispatchOnUIThread(Action action) => action();
        public Task DispatchOnUIThreadAsync(Action action) { action(); return Task.CompletedTask; }
        public Task<T> DispatchOnUIThreadAsync<T>(Func<T> function) => Task.FromResult(function());
    }

    [Fact]
    public async Task MainVideoOfARelayedCameraFallsBackToTheLowProfileWhenItsHighQualityTimeRunsOut()
    {
        var connections = new DeviceConnectionInfoCache();
        connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000031", "accc8e000031.remote", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
        var timeout = Setting(new HighQualityTimeoutSetting());
        timeout.Value = new HighQualityTimeoutSerializable { HighQualityTimeoutSeconds = 0 };
        var turn = new TurnVideoTimeoutService(new PeerToPeerStatusService(), new RemoteAccessInformationService(connections, Setting(new RemoteAccessTopLevelDomainNameSetting())), timeout);
        var defaults = new DefaultStreamProfileService(Setting(new DefaultStreamProfileHighQuality()), Setting(new DefaultStreamProfileLowQuality()), connections, null);
        var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null))), new SingleView(), new UseHttp());
        var camera = new Camera(CameraId.NewId(), "Remote", "ACCC8E000031", new NetworkCredential("root", "pass"), 0);
        var main = new MainVideoControlViewModel(new VideoControlViewModelParameters(camera, StreamProfileQuality.High, "global", true), Streaming, null, null, null,
            new CameraStatusControlViewModel(Streaming), null, defaults, null, Status(), null, null, null, converter, null, null, null, Setting(new HardwareDecodingSettings()), null, turn);
        var names = new[] { await defaults.GetDefaultHighProfileNameAsync(camera.SerialNumber, 0, false, false), await defaults.GetDefaultLowProfileNameAsync(camera.SerialNumber, 0, false, false) };
        var profiles = names.Select(n => new StreamProfile(n, n, n, 0, new Resolution(640, 480), "h264", null)).ToList();
        var configure = typeof(MainVideoControlViewModel).GetMethod("GetLiveViewConfigAsync", BindingFlags.NonPublic | BindingFlags.Instance);
        Func<Task<ILiveMediaConfiguration>> start = () => (Task<ILiveMediaConfiguration>)configure.Invoke(main, new object[] { profiles, null, 0u });
        var timedOut = false;
        turn.HighQualityTimeout += (sender, e) => timedOut = e.CameraId == camera.Id;

        // Streaming in high quality over the relay starts the clock; a restart just after it ran out takes the low profile.
        Assert.Equal(names[0], (await start()).StreamProfile.Name);
        await WaitUntil(() => timedOut);
        Assert.Equal(names[1], (await start()).StreamProfile.Name);
    }

    /// <summary>The live view workspace with one camera ("Gate") added.</summary>
    private static (LiveViewControlViewModel, LiveCamerasService) LiveView(SplitViewOpenedNotifier notifier, Func<Action<int>, CameraCompanion.LiveView.Audio.Private.ILiveViewVolumeIndicatorViewModel> volume)
    {
        var changes = new CameraChanges();
        var display = new ThumbnailDisplayService(Setting(new ShowVideoInThumbnails()));
        var areas = new ViewModeAreaIdentityBuilder();
        var live = new LiveCamerasService(new Dispatcher(), changes, camera => new LiveCameraViewModel(camera, p => new ThumbnailVideoControlViewModel(p, Streaming, null, null, null,
            new CameraStatusControlViewModel(Streaming), null, null, null, display, Status(), null, null, null, null, null), areas), changes);
        var selected = new SelectedLiveCameraService(live);
        var workspace = new LiveViewControlViewModel(new LiveThumbnailsControlViewModel(display, selected, live), selected, p => MainVideo(p), areas, Setting(new LiveViewVolume()),
            Setting(new LiveViewMute()), Setting(new VideoStretchSetting()), null, null, null, live, notifier, null, volume, null, null, null, null, c => null, Joystick());
        changes.Changes.OnNext(new CameraCollectionChangeNotification(CameraCollectionChangeAction.Added, new[] { new Camera(CameraId.NewId(), "Gate", Serial, new NetworkCredential("root", "secret"), 0) }));
        return (workspace, live);
    }

    [Fact]
    public void LiveViewVolumeReachesTheMainVideoAndADoorStationCallMutesIt()
    {
        var calls = new DoorStationCallNotifier();
        var (workspace, _) = LiveView(new SplitViewOpenedNotifier(), update => new CameraCompanion.LiveView.Audio.LiveViewVolumeIndicatorViewModel(update, Setting(new LiveViewVolume()), Setting(new LiveViewMute()), calls));

        workspace.VolumeIndicatorControlViewModel.Volume = 30;
        Assert.Equal(30, workspace.MainVideoControlViewModel.Volume);
        calls.NotifyCallAnswered(Serial);
        Assert.Equal(0, workspace.MainVideoControlViewModel.Volume);
    }

    [Fact]
    public void OpeningTheFullScreenSplitStopsTheLiveViewStreamsBehindIt()
    {
        var notifier = new SplitViewOpenedNotifier();
        var (workspace, live) = LiveView(notifier, a => null);
        var videos = new List<IVideoControlViewModel> { workspace.MainVideoControlViewModel, live.Cameras[0].Video };
        Assert.All(videos, v => Assert.Equal(ActualState.None, v.ActualState));

        var window = new FullScreenWindowViewModel(p => null, p => null, new FullScreenSettingsService(new SiteCameras { Cameras = new Camera[0] }, Setting(new FullScreenSplitSetting()), Setting(new DefaultFullScreenSplitSizeSetting())),
            Setting(new VideoStretchSetting()), Setting(new PreferHigherQualityVideo()), Setting(new DefaultFullScreenSplitSizeSetting()), notifier, new Cursor());
        window.OnLoaded();

        Assert.All(videos, v => Assert.Equal((ActualState.Stopped, null), (v.ActualState, v.ConnectionUrl)));
    }

    [Fact]
    public async Task CameraLightIsTurnedOnAtTheSetLevelAndOffAgain()
    {
        // The light menu's view model holds WPF visibility and does not load here; this is the service it calls.
        // The simulated M3106-L (127.0.0.11) has a light, under the parameter the capabilities parser reads.
        SimulatedDevices.Reset();
        var device = SimulatedDevices.TryFindBySerialNumber("ACCC8E000011");
        Assert.Equal("yes", device.GetParameter(Axis.Vapix.Parameters.Properties.LightControl.LightControl_));
        var light = new LightControlService(new LightControlClient(), new WithLight(), Converter("ACCC8E000011", "127.0.0.11"));
        var gate = new Camera(CameraId.NewId(), "Door", "ACCC8E000011", new NetworkCredential("root", "pass"), 0);

        Assert.True(await light.GetLightExistsAsync(gate) && !await new DoorStationService(new SingleView()).IsDoorStationAsync(gate.Device));
        await light.TurnLightOnAsync(gate, 60, CancellationToken.None);
        Assert.Equal(("yes", "60", true), (device.GetParameter("LightControl.L0.Enabled"), device.GetParameter("LightControl.L0.Intensity"), await light.IsLightOnAsync(gate, CancellationToken.None)));
        await light.TurnLightOffAsync(gate, CancellationToken.None);
        Assert.False(await light.IsLightOnAsync(gate, CancellationToken.None));
        SimulatedDevices.Reset();
    }

    [Fact]
    public async Task CustomActionIsListedForTheCameraTriggeredOnItsVirtualInputAndCheckedFromTheEvent()
    {
        SimulatedDevices.Reset();
        var wrapper = new ActionRuleClientWrapper(new ActionRuleClient(), Converter(Serial, "127.0.0.13"));
        var gate = new Camera(CameraId.NewId(), "Gate", Serial, new NetworkCredential("root", "secret"), 0);
        await wrapper.AddActionRuleAsync(gate.Device, new ActionRule("Record gate", true, new RecordToLocalStorageUnlimited("Record gate", "", 0, 0, "SD_DISK"),
            startEventDescription: new EventDescription("tns1:Device/tnsaxis:IO/VirtualInput", "boolean(//SimpleItem[@Name=\"port\" and @Value=\"5\"])")), CancellationToken.None);
        var inputs = new VirtualInputMediator();
        var service = new CustomActionService(new DeviceRules { Wrapper = wrapper, Camera = gate }, new VirtualInputService(wrapper), inputs, new CameraChanges(), null);
        var menu = new CustomActionMenuItemViewModel(gate, service, new CustomActionViewModelBuilder(p => new CustomActionViewModel(p, service, null)), Status());
        await WaitUntil(() => menu.CustomActionViewModels != null);
        var action = menu.CustomActionViewModels.Single();

        // Triggering an unlimited action turns its virtual input on (as its command does; the command needs WPF); the device's event then shows it checked.
        using (var stop = new CancellationTokenSource())
        {
            var streaming = await MetadataAsync(new DeviceConnectionInfo(Serial, "127.0.0.13", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)), gate.Credentials, stop.Token, new VirtualInputEventProcessor(inputs));
            Assert.True(await service.TriggerCustomActionAsync(gate.Device, 5, action.CustomActionType, action.PortState));
            Assert.Equal(("Record gate", true), (action.Name, SimulatedActionRules.Of(SimulatedDevices.TryFindBySerialNumber(Serial)).VirtualInputs[5]));
            await WaitUntil(() => action.IsChecked);
            stop.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => streaming);
        }

        SimulatedDevices.Reset();
    }

    [Fact]
    public void CustomActionWhoseFirstConditionHasNoMessageFilterIsStillListed()
    {
        var gate = new Camera(CameraId.NewId(), "Gate", Serial, new NetworkCredential("root", "secret"), 0);
        var rule = new ActionRule("Record gate", true, new RecordToLocalStorageUnlimited("Record gate", "", 0, 0, "SD_DISK"), conditions: new List<EventDescription>
        {
            new EventDescription("tns1:Device/tnsaxis:IO/VirtualInput"),
            new EventDescription("tns1:Device/tnsaxis:IO/VirtualInput", "boolean(//SimpleItem[@Name=\"port\" and @Value=\"5\"])")
        });

        var service = new CustomActionService(null, null, new VirtualInputMediator(), new CameraChanges(), null);
        var actions = new CustomActionViewModelBuilder(p => new CustomActionViewModel(p, service, null)).BuildCustomActionViewModels(gate, new[] { rule });

        Assert.Equal("Record gate", Assert.Single(actions).Name);
    }
}
