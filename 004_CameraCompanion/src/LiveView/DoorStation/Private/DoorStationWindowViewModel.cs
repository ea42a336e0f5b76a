using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Metadata.CallStateNotification;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// Rings while the call waits; answering stops the ring and counts the call as ongoing until the
    /// window closes. A call that ends before it is answered closes the window.
    /// </summary>
    internal class DoorStationWindowViewModel : WindowViewModelBase, IDoorStationWindowViewModel
    {
        private readonly Camera camera;
        private readonly ISoundService soundService;
        private readonly IDoorStationCallNotifier callNotifier;
        private readonly ICallStateChangedNotifier callStateChangedNotifier;
        private IDisposable callStateSubscription;

        public DoorStationWindowViewModel(Camera camera, ISoundService soundService, IDoorStationCallNotifier callNotifier,
            ICallStateChangedNotifier callStateChangedNotifier, Func<CameraId, IOpenDoorButtonViewModel> openDoorButtonViewModelProvider)
        {
            this.camera = camera;
            this.soundService = soundService;
            this.callNotifier = callNotifier;
            this.callStateChangedNotifier = callStateChangedNotifier;
            OpenDoorButtonViewModel = openDoorButtonViewModelProvider(camera.Id);
            AnswerCommand = new RelayCommand(Answer, () => !IsAnswered);
        }

        public string Title => camera.Name;

        public IOpenDoorButtonViewModel OpenDoorButtonViewModel { get; }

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
        }
    }
}
