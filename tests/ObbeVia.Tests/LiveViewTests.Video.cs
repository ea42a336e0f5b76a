using System.Collections.Generic;
using CameraCompanion.LiveView.Audio;
using CameraCompanion.LiveView.DoorStation.Private;
using CameraCompanion.Settings;
using Xunit;

public partial class LiveViewTests
{
    [Fact]
    public void LiveAudioIsMutedDuringDoorStationCallsUnlessTheUserMutedIt()
    {
        var played = new List<int>();
        var volume = new LiveViewVolume();
        var mute = new LiveViewMute();
        volume.SetSettingsService(new Store());
        mute.SetSettingsService(new Store());
        var notifier = new DoorStationCallNotifier();
        var indicator = new LiveViewVolumeIndicatorViewModel(played.Add, volume, mute, notifier);

        indicator.Volume = 40;
        notifier.NotifyCallAnswered(Serial);
        Assert.True(mute.Value);
        notifier.NotifyCallEnded(Serial);
        Assert.False(mute.Value);

        // A mute the user chose stays after the calls end.
        indicator.MuteCommand.Execute(null);
        notifier.NotifyCallAnswered(Serial);
        notifier.NotifyCallEnded(Serial);
        Assert.True(indicator.IsMuted);
        Assert.Equal(new[] { 40, 0, 40, 0 }, played);
    }
}
