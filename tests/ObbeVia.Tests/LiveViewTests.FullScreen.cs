using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.ApplicationStartup.Services.Private;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.LiveView.FullScreen.Sequence;
using CameraCompanion.LiveView.FullScreen.Sequence.Private;
using CameraCompanion.LiveView.FullScreen.Split.Private;
using CameraCompanion.LiveView.Joystick.Private;
using CameraCompanion.LiveView.Private;
using CameraCompanion.LiveView.Thumbnails.Private;
using CameraCompanion.Media.Status.Private;
using CameraCompanion.Media.ViewModes.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Settings;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using Xunit;

public partial class LiveViewTests
{
    /// <summary>The mouse cursor is WPF's: only whether it is being hidden is recorded.</summary>
    private class Cursor : IMouseCursorHandler
    {
        public bool IsHiding { get; private set; }
        public void ShowMouseCursor() { }
        public void StartHideCursorTimer() => IsHiding = true;
        public void StopHideCursorTimer() => IsHiding = false;
        public bool IsTimerActive() => IsHiding;
    }

    /// <summary>A split cell (without its video) in which the user picks a camera, as its camera menu does.</summary>
    private class PickingCell : Cell, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void Pick(Camera camera)
        {
            Camera = camera;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }

    private static CameraJoystickService Joystick() => new CameraJoystickService(new TestJoystick(), new CameraPtzMoveSender(Ptz(), new PanTiltZoom()), new CameraPtzPresetSender(Ptz()));

    [Fact]
    public void FirstLogInShowsTheSiteCamerasInTheLiveView()
    {
        var store = new Store();
        T In<T>(T setting) where T : Common.Settings.ISetting { setting.SetSettingsService(store); return setting; }
        var mediator = new Common.Mediating.Private.Mediator();
        var changes = new DeviceCollectionChangeMediator();
        var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
        var admin = In(new CameraAdminUserName());
        store.WriteSetting(admin, "root");
        var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
        var session = new SiteSession(passwords, users, mediator);
        var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
        list.AddRange(new[] { ("Door", 11), ("Yard", 12), ("Gate", 13) }.Select(c => new StoredCamera(CameraId.NewId(), c.Item1, $"127.0.0.{c.Item2}", 80, null, $"ACCC8E0000{c.Item2}", 0)).ToList());
        var composer = new CameraListComposer(null, new NetworkCredentialsService(users, passwords), null);

        // The application starts its plugins (the live view's camera list among them) before anyone logs in.
        var display = new ThumbnailDisplayService(Setting(new ShowVideoInThumbnails()));
        var areas = new ViewModeAreaIdentityBuilder();
        var live = new LiveCamerasService(new Dispatcher(), changes, camera => new LiveCameraViewModel(camera, p => new ThumbnailVideoControlViewModel(p, Streaming, null, null, null,
            new CameraStatusControlViewModel(Streaming), null, null, null, display, Status(), null, null, null, null, null), areas), new CameraChanges());
        new AutoStartedPluginRunner(new IAutoStartedPlugin[]
        {
            live, new SessionChangedHandler(changes, changes, new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session), list, composer, mediator),
        }).Start();
        session.StartSession(UserAccessLevel.Administrator, "pass", false);

        // The workspaces are built when first shown, after the log-in: the live view lists the cameras.
        var selected = new SelectedLiveCameraService(live);
        var workspace = new LiveViewControlViewModel(new LiveThumbnailsControlViewModel(display, selected, live), selected, p => MainVideo(p), areas, Setting(new LiveViewVolume()),
            Setting(new LiveViewMute()), Setting(new VideoStretchSetting()), null, null, null, live, new SplitViewOpenedNotifier(), null, a => null, null, null, null, null, c => null, Joystick());
        Assert.Equal(new[] { "Door", "Yard", "Gate" }, workspace.LiveThumbnailsControlViewModel.Cameras.Select(c => c.CameraName));
        Assert.Equal("Door", workspace.MainVideoControlViewModel.Camera.Name);
    }

    [Fact]
    public void FullScreenOpensWithA2x2LayoutAndKeepsTheCameraPickedInACell()
    {
        var cameras = new SiteCameras { Cameras = new[] { "Door", "Yard", "Gate" }.Select(n => new Camera(CameraId.NewId(), n, Serial, new NetworkCredential("root", "secret"), 0)).ToList() };
        var size = Setting(new DefaultFullScreenSplitSizeSetting());
        var settings = new FullScreenSettingsService(cameras, Setting(new FullScreenSplitSetting()), size);
        var cursor = new Cursor();
        FullScreenWindowViewModel Open() => new FullScreenWindowViewModel(
            p => new SplitControlViewModel(p, item => new PickingCell { Camera = item.InitialCamera ?? new EmptyCamera(), Commands = item.Commands }, settings, Joystick(), Setting(new PreferHigherQualityVideo())),
            p => null, settings, Setting(new VideoStretchSetting()), Setting(new PreferHigherQualityVideo()), size, new SplitViewOpenedNotifier(), cursor);

        // Three cameras: 2 x 2 with an empty cell, in which the user picks the first camera; the cursor hides while the window is open.
        var window = Open();
        window.OnLoaded();
        var split = (SplitControlViewModel)window.Content;
        Assert.Equal(new[] { "Door", "Yard", "Gate", "" }, split.SplitItems.Select(c => c.Camera.Name));
        ((PickingCell)split.SplitItems[3]).Pick(cameras.Cameras.First());
        Assert.True(cursor.IsHiding);
        window.OnUnloaded();
        Assert.False(cursor.IsHiding);

        // The next full screen opens with the same 2 x 2 layout.
        split = (SplitControlViewModel)Open().Content;
        Assert.Equal(new[] { "Door", "Yard", "Gate", "Door" }, split.SplitItems.Select(c => c.Camera.Name));
    }

    [Fact]
    public async Task SequenceTurnsThroughTheCamerasAndAnOpenMenuKeepsTheCursorShown()
    {
        var cameras = new SiteCameras { Cameras = new[] { "Door", "Yard", "Gate" }.Select(n => new Camera(CameraId.NewId(), n, Serial, new NetworkCredential("root", "secret"), 0)).ToList() };
        var size = Setting(new DefaultFullScreenSplitSizeSetting());
        var settings = new FullScreenSettingsService(cameras, Setting(new FullScreenSplitSetting()), size);
        var duration = Setting(new SequenceItemDurationSetting());
        duration.Value = 1;
        var cursor = new Cursor();
        var overlay = new OverlayViewModel();
        var quality = Setting(new PreferHigherQualityVideo());
        var window = new FullScreenWindowViewModel(p => new SplitControlViewModel(p, item => new Cell { Camera = item.InitialCamera, Commands = item.Commands }, settings, Joystick(), quality),
            p => new SequenceControlViewModel(p, item => new SequenceItemControlViewModel(item, cursor, v => MainVideo(v), cameras, Setting(new VideoStretchSetting()), new ResolutionFormatLookup(),
                overlay, new ViewModeAreaIdentityBuilder(), new ToggleOverlayCommand(Setting(new IsFullScreenOverlayVisible()), overlay)), settings, quality, turn => new SequenceTimer(duration, turn)),
            settings, Setting(new VideoStretchSetting()), quality, size, new SplitViewOpenedNotifier(), cursor);

        // The split's menu turns the sequence on; once its view has loaded it shows the cameras one after another.
        ((Cell)((SplitControlViewModel)window.Content).SplitItems[0]).Commands.ToggleShowSequenceCommand.Execute(null);
        var sequence = (SequenceControlViewModel)window.Content;
        sequence.OnLoaded();
        string Shown() => cameras.Cameras.Single(c => c.Id == (sequence.IsShowingFirstSequenceItem ? sequence.FirstSequenceItem : sequence.SecondSequenceItem).CameraId).Name;
        Assert.Equal("Door", Shown());
        await WaitUntil(() => Shown() == "Yard");
        await WaitUntil(() => Shown() == "Gate");

        // An open menu keeps the cursor shown.
        window.OnLoaded();
        sequence.FirstSequenceItem.IsContextMenuOpen = true;
        Assert.False(cursor.IsHiding);
        sequence.OnUnloaded();
    }
}
