using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Media.ViewModes;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// Side-by-side preview of the camera's high and low stream profiles. Each pick made in the
    /// dialog restarts the preview of its own profile (high resolutions go to the high preview),
    /// after the profile change delay.
    /// </summary>
    internal class SplitVideoControlViewModel : ViewModelBase, ISplitVideoControlViewModel
    {
        private readonly IObservableProfileSettings observableProfileSettings;
        private readonly IProfileChangeDelay profileChangeDelay;
        private IDisposable profileSettingsSubscription;

        public SplitVideoControlViewModel(
            Camera camera,
            Func<VideoControlViewModelParameters, IProfileVideoControlViewModel> provider,
            IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder,
            IObservableProfileSettings observableProfileSettings,
            IProfileChangeDelay profileChangeDelay)
        {
            this.observableProfileSettings = observableProfileSettings;
            this.profileChangeDelay = profileChangeDelay;
            var identifier = viewModeAreaIdentityBuilder.ToGlobalIdentifier(camera.Id);
            HighProfileCameraViewModel = provider(new VideoControlViewModelParameters(camera, StreamProfileQuality.High, identifier, false));
            LowProfileCameraViewModel = provider(new VideoControlViewModelParameters(camera, StreamProfileQuality.Low, identifier, false));
        }

        public IProfileVideoControlViewModel HighProfileCameraViewModel { get; }

        public IProfileVideoControlViewModel LowProfileCameraViewModel { get; }

        public VideoId GetHighVideoId() => HighProfileCameraViewModel.VideoId;

        public VideoId GetLowVideoId() => LowProfileCameraViewModel.VideoId;

        public override void OnLoaded()
        {
            base.OnLoaded();

            // High and low picks are delayed apart, so a low pick does not swallow a high one.
            var changes = observableProfileSettings
                .GroupBy(profileData => profileData.Resolution.IsHigh)
                .SelectMany(group => group.Throttle(profileChangeDelay.Delay));
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                changes = changes.ObserveOn(context);
            }

            profileSettingsSubscription = changes.Subscribe(profileData =>
                (profileData.Resolution.IsHigh ? HighProfileCameraViewModel : LowProfileCameraViewModel)
                    .ChangeProfileAsync(profileData.Resolution, profileData.FrameRate).FailOnFaulted());
        }

        public override void OnUnloaded()
        {
            profileSettingsSubscription?.Dispose();
            base.OnUnloaded();
        }
    }
}
