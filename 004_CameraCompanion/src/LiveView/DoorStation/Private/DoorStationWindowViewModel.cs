using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.Private;
using CameraCompanion.LiveView.Private.AudioTransmission;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.ViewModes;
using CameraCompanion.Metadata.CallStateNotification;
using CameraCompanion.Settings;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// Rings while the call waits and shows the door station's video (at the door station volume);
    /// answering stops the ring, talks to the door station and counts the call as ongoing until the
    /// window closes. A call that ends before it is answered closes the window.
    /// </summary>
    internal class DoorStationWindowViewModel : WindowViewModelBase, IDoorStationWindowViewModel
    {
        private readonly Camera camera;
        private readonly ISoundService soundService;
        private readonly IDoorStationCallNotifier callNotifier;
        private readonly ICallStateChangedNotifier callStateChangedNotifier;
        private readonly IAudioTransmissionProvider audioTransmissionProvider;
        private IDisposable callStateSubscription;
        private IAudioTransmission transmission;
        private bool isClosed;

        public DoorStationWindowViewModel(Camera camera, ISoundService soundService, IDoorStationCallNotifier callNotifier,
            ICallStateChangedNotifier callStateChangedNotifier, Func<CameraId, IOpenDoorButtonViewModel> openDoorButtonViewModelProvider,
            Func<VideoControlViewModelParameters, IMainVideoControlViewModel> videoControlProvider, IViewModeAreaIdentityBuilder viewModeAreaIdentityBuilder,
            IAudioTransmissionProvider audioTransmissionProvider, IDoorStationVolumeSetting volumeSetting, IDoorStationMuteSetting muteSetting)
        {
            this.camera = camera;
            this.soundService = soundService;
            this.callNotifier = callNotifier;
            this.callStateChangedNotifier = callStateChangedNotifier;
            this.audioTransmissionProvider = audioTransmissionProvider;
            OpenDoorButtonViewModel = openDoorButtonViewModelProvider(camera.Id);
            VideoControlViewModel = videoControlProvider(new VideoControlViewModelParameters(camera, StreamProfileQuality.High,
                viewModeAreaIdentityBuilder.ToGlobalIdentifier(camera.Id), true));
            VideoControlViewModel.Volume = muteSetting.Value ? 0 : volumeSetting.Value;
            AnswerCommand = new RelayCommand(Answer, () => !IsAnswered);
        }

        public string Title => camera.Name;

        public IOpenDoorButtonViewModel OpenDoorButtonViewModel { get; }

        public IMainVideoControlViewModel VideoControlViewModel { get; }

        public ICommand AnswerCommand { get; }

        public bool IsAnswered
        {
            get => Get<bool>();
            private set => Set(value);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            soundService.PlayIncomingCallSound(this);
            callStateSubscription = callStateChangedNotifier.CallStateChanged
                .Where(change => change.SerialNumber == camera.SerialNumber && change.NewCallState == CallState.NoCall && !IsAnswered)
                .Subscribe(_ => Close());
        }

        public override void OnUnloaded()
        {
            callStateSubscription?.Dispose();
            soundService.StopCallSound(this);
            isClosed = true;
            transmission?.Stop();
            if (IsAnswered)
            {
                callNotifier.NotifyCallEnded(camera.SerialNumber);
            }

            base.OnUnloaded();
        }

        private void Answer()
        {
            soundService.StopCallSound(this);
            IsAnswered = true;
            callNotifier.NotifyCallAnswered(camera.SerialNumber);
            TalkAsync().FailOnFaulted();
        }

        /// <summary>
        /// Sends the computer's microphone to the door station until the window closes.
        /// </summary>
        private async Task TalkAsync()
        {
            transmission = await audioTransmissionProvider.ProvideAsync(camera.Id);
            if (!isClosed)
            {
                await transmission.StartAsync();
            }
        }
    }
}
