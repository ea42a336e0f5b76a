using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using Axis.Vapix.Ptz;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.LiveView.FullScreen.Sequence;
using CameraCompanion.LiveView.FullScreen.Split.Private;
using CameraCompanion.LiveView.Joystick.Private;
using CameraCompanion.LiveView.MechanicalPtz;
using CameraCompanion.LiveView.Private;
using CameraCompanion.LiveView.Thumbnails.Private;
using CameraCompanion.Media.Snapshot.Private;
using CameraCompanion.Media.Snapshot.Result.Private;
using CameraCompanion.Media.Status.Private;
using CameraCompanion.Media.StreamingSessions.Private;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.ViewModes.Private;
using CameraCompanion.Settings;
using Common.FileSystem.Private;
using Xunit;

public partial class LiveViewTests
{
    private class CameraChanges : ICameraCollectionChangeNotifier, ISchedulerProvider
    {
        public Subject<CameraCollectionChangeNotification> Changes { get; } = new Subject<CameraCollectionChangeNotification>();

        public IObservable<CameraCollectionChangeNotification> CameraCollectionChanges => Changes;

        public IScheduler GetScheduler() => ImmediateScheduler.Instance;
    }

    private static readonly StreamingSessionService Streaming = new StreamingSessionService(_ => null, null, null, null, null);

    private static T Setting<T>(T setting) where T : Common.Settings.ISetting
    {
        ((dynamic)setting).SetSettingsService(new Store());
        return setting;
    }

    private static ConnectionStatusService Status() =>
        new ConnectionStatusService(new MonitoredDevices(), null, null, new CameraCompanion.Cameras.ErrorStatus.Private.CameraErrorService(null), Streaming);

    /// <summary>The main video as the container builds it; what runs only once its view loads (streaming) is left out.</summary>
    private static MainVideoControlViewModel MainVideo(VideoControlViewModelParameters parameters, IPtzService ptz = null, string snapshotFolder = null)
    {
        var openFolder = Setting(new OpenSnapshotFolderSetting());
        openFolder.Value = false;
        var results = new SnapshotResultService(vm => new SnapshotSuccessfulPresenter(vm), vm => new SnapshotFailedPresenter(null, vm), () => null, openFolder);
        return new MainVideoControlViewModel(parameters, Streaming, null, null, null, new CameraStatusControlViewModel(Streaming), null, null, null, Status(), null, null, null, null,
            ptz, results, new FileSystemOperations(), Setting(new HardwareDecodingSettings()), null, null);
    }

    [Fact]
    public void LiveViewShowsTheSelectedCameraLargeAndSnapshotsItIntoTheSnapshotFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        var changes = new CameraChanges();
        var display = new ThumbnailDisplayService(Setting(new ShowVideoInThumbnails()));
        var areas = new ViewModeAreaIdentityBuilder();
        var live = new LiveCamerasService(null, changes, camera => new LiveCameraViewModel(camera, p => new ThumbnailVideoControlViewModel(p, Streaming, null, null, null,
            new CameraStatusControlViewModel(Streaming), null, null, null, display, Status(), null, null, null, null, null), areas), changes);
        var selected = new SelectedLiveCameraService(live);
        var directory = Setting(new SnapshotDirectorySetting());
        directory.Value = folder;
        var volume = Setting(new LiveViewVolume());
        volume.Value = 40;
        var workspace = new LiveViewControlViewModel(new LiveThumbnailsControlViewModel(display, selected, live), selected, p => MainVideo(p), areas, volume,
            Setting(new LiveViewMute()), Setting(new VideoStretchSetting()), new SnapshotFileNamer(new FileSystemOperations(), new Common.SystemServices.TimeSource(), directory), null, null, live, new SplitViewOpenedNotifier(), null, a => null, null, null, null, null, c => null, Joystick());
        var gate = new Camera(CameraId.NewId(), "Gate", Serial, new NetworkCredential("root", "secret"), 0);
        var yard = new Camera(CameraId.NewId(), "Yard", "ACCC8E000012", new NetworkCredential("root", "pass"), 0);
        Assert.Null(workspace.MainVideoControlViewModel);

        // The first camera added is shown until another thumbnail is picked; the large video plays at the live view volume.
        changes.Changes.OnNext(new CameraCollectionChangeNotification(CameraCollectionChangeAction.Added, new[] { gate, yard }));
        Assert.Equal((gate, 40), (workspace.MainVideoControlViewModel.Camera, workspace.MainVideoControlViewModel.Volume));
        workspace.LiveThumbnailsControlViewModel.SelectedCamera = live.Cameras.Last();
        var main = (MainVideoControlViewModel)workspace.MainVideoControlViewModel;
        Assert.Equal(yard, main.Camera);

        // A snapshot goes to <folder>/Yard_<time>.jpg; once the view has written it the flash shows that file.
        workspace.TakeSnapshotCommand.Execute(null);
        var path = main.SaveSnapshotToPath;
        Assert.Equal(folder, Path.GetDirectoryName(path));
        Assert.StartsWith("Yard_", Path.GetFileName(path));
        File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8 });
        main.SnapshotCompleted(path);
        Assert.Equal((path, null), (main.SnapshotTakenPath, main.SaveSnapshotToPath));
        Directory.Delete(folder, true);

        // Removing the shown camera falls back to the first one left.
        changes.Changes.OnNext(new CameraCollectionChangeNotification(CameraCollectionChangeAction.Removing, new[] { yard }));
        Assert.Equal(gate, workspace.MainVideoControlViewModel.Camera);
    }

    [Fact]
    public void UpdatedThumbnailCameraStaysSelected()
    {
        var changes = new CameraChanges();
        var show = Setting(new ShowVideoInThumbnails());
        show.Value = false;
        var live = new LiveCamerasService(null, changes, camera => new LiveCameraViewModel(camera, p => new ThumbnailVideoControlViewModel(p, Streaming, null, null, null,
            new CameraStatusControlViewModel(Streaming), null, null, null, new ThumbnailDisplayService(show), Status(), null, null, null, null, null), new ViewModeAreaIdentityBuilder()), changes);
        var gate = new Camera(CameraId.NewId(), "Gate", Serial, new NetworkCredential("root", "secret"), 0);
        changes.Changes.OnNext(new CameraCollectionChangeNotification(CameraCollectionChangeAction.Added, new[] { gate }));
        ((LiveCameraViewModel)live.Cameras[0]).IsSelected = true;

        // The renamed camera is the same thumbnail: it shows the new name and stays selected.
        changes.Changes.OnNext(new CameraCollectionChangeNotification(CameraCollectionChangeAction.Updated, new[] { new Camera(gate.Id, "Front gate", Serial, gate.Credentials, 0) }));
        Assert.Equal(("Front gate", true), (live.Cameras[0].CameraName, live.Cameras[0].Video.IsSelected));
    }

    [Fact]
    public async Task MainVideoMovesAPtzCameraByDirectionAndClickOnlyInMechanicalPtzMode()
    {
        var camera = SimulatedDevices.TryFindBySerialNumber(Serial);
        await Ptz().MoveAsync(Device(), PtzDirection.Home);
        var gate = new Camera(CameraId.NewId(), "Gate", Serial, new NetworkCredential("root", "secret"), 0);
        var main = MainVideo(new VideoControlViewModelParameters(gate, CameraCompanion.Media.StreamProfiles.StreamProfileQuality.High, "split", false, hasPtzSupport: true), Ptz());

        main.PtzPanTiltCommand.Execute(PtzDirection.Right);
        await WaitUntil(() => camera.GetParameter("PTZ.Position.S0.Pan") == "10");

        // A click at three quarters of the width turns the camera by a quarter of its 60 degree view.
        main.Resolution = new Size(1000, 500);
        main.PtzCenterOnPointCommand.Execute(new Point(750, 250));
        await WaitUntil(() => camera.GetParameter("PTZ.Position.S0.Pan") == "25");

        main.IsUsingMechanicalPtz = false;
        Assert.False(main.PtzPanTiltCommand.CanExecute(PtzDirection.Left));
    }

    /// <summary>The cameras of the open site (its stored list is outside this job).</summary>
    private class SiteCameras : ICameraService
    {
        public IReadOnlyCollection<Camera> Cameras { get; set; }
        public IReadOnlyCollection<CameraCompanion.Devices.Device> Devices => throw new NotSupportedException();
        public IReadOnlyCollection<Camera> GetCamerasForDevice(string deviceSerialNumber) => throw new NotSupportedException();
        public IReadOnlyCollection<Camera> GetCamerasForDevice(CameraCompanion.Devices.Device device) => throw new NotSupportedException();
        public IReadOnlyCollection<Camera> GetCamerasForDevice(CameraId cameraId) => throw new NotSupportedException();
        public Camera TryGetCamera(CameraId id) => throw new NotSupportedException();
        public Camera TryGetCamera(string deviceSerialNumber, uint videoSourceIndex) => throw new NotSupportedException();
        public bool TryGetCamera(CameraId id, out Camera camera) => throw new NotSupportedException();
        public CameraCompanion.Devices.Device TryGetDevice(string serialNumber) => throw new NotSupportedException();
        public bool TryGetDevice(string serialNumber, out CameraCompanion.Devices.Device device) => throw new NotSupportedException();
        public bool TryGetDevice(CameraId cameraId, out CameraCompanion.Devices.Device device) => throw new NotSupportedException();
        public void AddRange(IEnumerable<StoredCamera> camerasToAdd) => throw new NotSupportedException();
        public void Remove(CameraId id) => throw new NotSupportedException();
        public void NotifyPasswordChanged(CameraId id, string newPassword) => throw new NotSupportedException();
        public Task ReorderCamerasAsync(IEnumerable<Camera> cameras) => throw new NotSupportedException();
    }

    /// <summary>A split cell without its video (the cell view model streams and needs WPF views).</summary>
    private class Cell : ISplitItemControlViewModel
    {
        public Camera Camera { get; set; }
        public bool IsStretchingVideo { get; set; }
        public FullScreenWindowCommands Commands { get; set; }
    }

    [Fact]
    public void FullScreenOpensWithTheDefaultSplitAndSwitchesSizesSequenceAndStretch()
    {
        var cameras = new SiteCameras { Cameras = new[] { "Gate", "Yard" }.Select(n => new Camera(CameraId.NewId(), n, Serial, new NetworkCredential("root", "secret"), 0)).ToList() };
        var size = Setting(new DefaultFullScreenSplitSizeSetting());
        var stretch = Setting(new VideoStretchSetting());
        var quality = Setting(new PreferHigherQualityVideo());
        var settings = new FullScreenSettingsService(cameras, Setting(new FullScreenSplitSetting()), size);
        var joystick = new CameraJoystickService(new TestJoystick(), new CameraPtzMoveSender(Ptz(), new PanTiltZoom()), new CameraPtzPresetSender(Ptz()));
        var window = new FullScreenWindowViewModel(
            p => new SplitControlViewModel(p, item => new Cell { Camera = item.InitialCamera, Commands = item.Commands }, settings, joystick, quality),
            p => new SequenceControlViewModel(p, null, settings, quality, null), settings, stretch, quality, size, new SplitViewOpenedNotifier(), new Cursor());

        // Two cameras and no stored size: a 2 x 2 split with the cameras first and two empty cells.
        var split = (SplitControlViewModel)window.Content;
        Assert.Equal(new[] { "Gate", "Yard", null, null }, split.SplitItems.Select(c => c.Camera?.Name));

        // The cells' context menus drive the window: the size chosen is stored for the next full screen.
        var commands = ((Cell)split.SplitItems[0]).Commands;
        commands.ShowSplitCommand.Execute("3");
        Assert.Equal((9, 3u), (((SplitControlViewModel)window.Content).SplitItems.Count, size.Value[0]));
        commands.ToggleShowSequenceCommand.Execute(null);
        Assert.IsType<SequenceControlViewModel>(window.Content);
        commands.ToggleShowSequenceCommand.Execute(null);
        Assert.IsType<SplitControlViewModel>(window.Content);

        // Stretching is stored and reaches every cell; a single cell has no sequence.
        var wasStretching = stretch.Value;
        commands.ChangeStretchModeCommand.Execute(null);
        Assert.NotEqual(wasStretching, stretch.Value);
        Assert.All(((SplitControlViewModel)window.Content).SplitItems, c => Assert.Equal(stretch.Value, c.IsStretchingVideo));
        commands.ShowSplitCommand.Execute(1);
        Assert.False(commands.ToggleShowSequenceCommand.CanExecute(null));
    }
}
