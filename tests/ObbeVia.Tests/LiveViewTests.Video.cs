using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Param;
using Axis.Vapix.ResolutionFinder;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Cache.Private;
using CameraCompanion.Devices.Cache.Private;
using CameraCompanion.Devices.ResolutionFinder.Private;
using CameraCompanion.LiveView.Audio;
using CameraCompanion.LiveView.DoorStation.Private;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Param;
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

    /// <summary>
    /// The live video of the simulated fisheye hands its dewarp behaviour the camera's native image height, by which the
    /// lens profile is scaled to the shown picture: the cache reads it from the camera's privacy mask resolution. (The
    /// main video's lens profile, its view mode collection and the dewarp data are WPF types, which do not load here.)
    /// </summary>
    [Fact]
    public async Task TheFisheyeLiveVideoDewarpsByTheNativeImageHeightOfTheCamera()
    {
        SimulatedDevices.Reset();
        var fisheye = new Camera(CameraId.NewId(), "Hall", "ACCC8E000014", new NetworkCredential("root", "pass"), 0);
        var converter = Converter(fisheye.SerialNumber, "127.0.0.14");
        var heights = new ResolutionsCache(null, new OngoingTaskCache<string>(), new ResolutionFinderService(new ResolutionFinderClient(), converter),
            new ParamClientWrapper(new ParamClient(), converter));

        // Once the camera is known, the live video's read waits for the camera's value.
        heights.Initialize(new[] { fisheye });
        var height = heights.GetNativeImageHeightAsync(fisheye.SerialNumber);
        Assert.False(height.IsCompleted);
        await heights.RefreshAsync(fisheye, CancellationToken.None);
        Assert.Equal(2048, await height);
    }
}
