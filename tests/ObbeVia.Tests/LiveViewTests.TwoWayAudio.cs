using System;
using System.Net;
using System.Threading.Tasks;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.LiveView.Private.AudioTransmission;
using CameraCompanion.LiveView.Private.TwoWayAudio;
using CameraCompanion.LiveView.Thumbnails.Private;
using CameraCompanion.Media.Audio.Transmit;
using CameraCompanion.Media.Status.Private;
using CameraCompanion.Media.Video.Private;
using CameraCompanion.Media.ViewModes.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Param;
using Xunit;

public partial class LiveViewTests
{
    [Fact]
    public async Task TalkButtonSendsTheMicrophoneToTheSelectedCameraUntilPressedOff()
    {
        // The simulated P3245-LVE (127.0.0.12) runs its audio in half duplex: it takes audio in.
        var talk = TalkTo("ACCC8E000012", "127.0.0.12", "pass");
        await talk.OnLoadedAsync();
        Assert.True(talk.IsTalkAvailable);

        talk.TalkCommand.Execute(null);
        await WaitUntil(() => talk.IsTalking);
        talk.TalkCommand.Execute(null);
        await WaitUntil(() => !talk.IsTalking);
    }

    [Fact]
    public async Task TalkIsNotOfferedToACameraWithoutAudioAndARefusedTransmissionEndsByItself()
    {
        var talk = TalkTo(Serial, "127.0.0.13", "secret");
        await talk.OnLoadedAsync();
        Assert.False(talk.IsTalkAvailable);

        // A wrong password: the device refuses the session, the transmission ends and the button is off again.
        talk = TalkTo("ACCC8E000012", "127.0.0.12", "wrong");
        var states = new System.Collections.Generic.List<bool>();
        talk.PropertyChanged += (sender, e) => states.Add(talk.IsTalking);
        talk.TalkCommand.Execute(null);
        await WaitUntil(() => states.Count == 2);
        Assert.Equal(new[] { true, false }, states);
    }

    [Fact]
    public async Task StopCancelsATransmissionRestartedBeforeTheStoppedOneHadEnded()
    {
        var runner = new HeldRunner();
        var transmission = new AudioTransmission(new ConnectionInfo("127.0.0.12", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)), new NetworkCredential("root", "pass"), runner);

        var first = transmission.StartAsync();
        transmission.Stop();
        var second = transmission.StartAsync();
        runner.Runs[0].Run.SetResult(true);
        await first;
        transmission.Stop();

        Assert.True(runner.Runs[1].Token.IsCancellationRequested);
        runner.Runs[1].Run.SetResult(true);
        await second;
    }

    /// <summary>The streaming library's transmission, ending only when the test lets it.</summary>
    private class HeldRunner : IAudioTransmitFilterChainRunner
    {
        public System.Collections.Generic.List<(TaskCompletionSource<bool> Run, System.Threading.CancellationToken Token)> Runs { get; } = new System.Collections.Generic.List<(TaskCompletionSource<bool>, System.Threading.CancellationToken)>();

        public Task ExecuteAsync(string address, int port, NetworkCredential credentials, System.Threading.CancellationToken ct, Action startedAction = null)
        {
            Runs.Add((new TaskCompletionSource<bool>(), ct));
            return Runs[Runs.Count - 1].Run.Task;
        }
    }

    /// <summary>The talk button of a live view showing one camera; the computer has a microphone.</summary>
    private static TalkButtonViewModel TalkTo(string serial, string address, string password)
    {
        SimulatedDevices.Reset();
        var camera = new Camera(CameraId.NewId(), "Yard", serial, new NetworkCredential("root", password), 0);
        var changes = new CameraChanges();
        var display = new ThumbnailDisplayService(Setting(new ShowVideoInThumbnails()));
        var areas = new ViewModeAreaIdentityBuilder();
        var live = new LiveCamerasService(new Dispatcher(), changes, c => new LiveCameraViewModel(c, p => new ThumbnailVideoControlViewModel(p, Streaming, null, null, null,
            new CameraStatusControlViewModel(Streaming), null, null, null, display, Status(), null, null, null, null, null), areas), changes);
        var selected = new SelectedLiveCameraService(live);
        changes.Changes.OnNext(new CameraCollectionChangeNotification(CameraCollectionChangeAction.Added, new[] { camera }));
        var connections = new DeviceConnectionInfoCache();
        connections.AddOrUpdate(new DeviceConnectionInfo(serial, address, new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
        var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null))), null, new UseHttp());
        var cameras = new TalkCameras { Cameras = new[] { camera } };
        var runner = new AudioTransmitFilterChainRunner(Setting(new AudioTransmitDigestTimeout()));
        return new TalkButtonViewModel(selected, new IsAudioTransmissionSupportedCache(cameras, new ParamClientWrapper(new ParamClient(), converter)),
            new AudioTransmissionProvider(cameras, connections, (info, credentials) => new AudioTransmission(info, credentials, runner)), new Microphone());
    }

    private class TalkCameras : SiteCameras, ICameraService
    {
        public new bool TryGetCamera(CameraId id, out Camera camera) => (camera = System.Linq.Enumerable.FirstOrDefault(Cameras, c => c.Id == id)) != null;
    }

    /// <summary>The sound card (NAudio's device count needs Windows).</summary>
    private class Microphone : IMicrophoneChecker
    {
        public bool IsAnyMicrophoneAvailable => true;
    }
}
