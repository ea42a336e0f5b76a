using System.Collections.Generic;
using System.Net;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.DoorStation;
using CameraCompanion.LiveView.DoorStation.Private;
using CameraCompanion.Metadata.CallStateNotification.Private;
using Xunit;

public partial class LiveViewTests
{
    private class Ringer : ISoundService
    {
        public HashSet<object> Ringing { get; } = new HashSet<object>();
        public void PlayIncomingCallSound(object soundRequester) => Ringing.Add(soundRequester);
        public void StopCallSound(object soundRequester) => Ringing.Remove(soundRequester);
    }

    [Fact]
    public void CallWindowRingsUntilAnsweredAndHoldsTheCallUntilClosed()
    {
        var ringer = new Ringer();
        var notifier = new DoorStationCallNotifier();
        var events = new List<string>();
        notifier.FirstCall += (s, e) => events.Add("first call");
        notifier.NoMoreCalls += (s, e) => events.Add("no more calls");
        var camera = new Camera(CameraId.NewId(), "Door", "ACCC8E000077", new NetworkCredential("root", "pass"), 0);
        var window = new DoorStationWindowViewModel(camera, ringer, notifier, new CallStateMediator(new WindowService()), id => null,
            p => MainVideo(p), new CameraCompanion.Media.ViewModes.Private.ViewModeAreaIdentityBuilder(), null, Setting(new CameraCompanion.Settings.DoorStationVolume()), Setting(new CameraCompanion.Settings.DoorStationMute()));

        window.OnLoaded();
        Assert.Contains(window, ringer.Ringing);
        window.AnswerCommand.Execute(null);
        Assert.Empty(ringer.Ringing);
        Assert.False(window.AnswerCommand.CanExecute(null));
        window.OnUnloaded();

        Assert.Equal(new[] { "first call", "no more calls" }, events);
    }
}
