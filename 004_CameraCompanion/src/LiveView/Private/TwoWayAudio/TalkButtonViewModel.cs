using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.Core.DependencyInjection;
using Axis.UI.Mvvm;
using CameraCompanion.LiveView.Private.AudioTransmission;
using CameraCompanion.LiveView.Thumbnails;

namespace CameraCompanion.LiveView.Private.TwoWayAudio
{
    /// <summary>
    /// The live view's talk button: sends the computer's microphone to the selected camera while
    /// pressed on, until pressed off, another camera is selected or the live view closes. Offered
    /// only when a microphone exists and the camera takes audio in.
    /// </summary>
    [SingleInstance]
    internal class TalkButtonViewModel : ViewModelBase, IAudioTransmissionTerminator
    {
        private readonly ISelectedLiveCameraService selectedLiveCameraService;
        private readonly IIsAudioTransmissionSupportedCache isAudioTransmissionSupportedCache;
        private readonly IAudioTransmissionProvider audioTransmissionProvider;
        private readonly IMicrophoneChecker microphoneChecker;
        private IAudioTransmission transmission;

        public TalkButtonViewModel(
            ISelectedLiveCameraService selectedLiveCameraService,
            IIsAudioTransmissionSupportedCache isAudioTransmissionSupportedCache,
            IAudioTransmissionProvider audioTransmissionProvider,
            IMicrophoneChecker microphoneChecker)
        {
            this.selectedLiveCameraService = selectedLiveCameraService;
            this.isAudioTransmissionSupportedCache = isAudioTransmissionSupportedCache;
            this.audioTransmissionProvider = audioTransmissionProvider;
            this.microphoneChecker = microphoneChecker;
            this.TalkCommand = new RelayCommand(() => this.ToggleTalkAsync().FailOnFaulted());
            selectedLiveCameraService.CameraSelectionChanged += (sender, e) =>
            {
                this.CancelAnyOngoingTransmissions();
                this.UpdateIsTalkAvailableAsync().FailOnFaulted();
            };
        }

        public ICommand TalkCommand { get; }

        public bool IsTalkAvailable
        {
            get => this.Get<bool>();
            private set => this.Set(value);
        }

        public bool IsTalking
        {
            get => this.Get<bool>();
            private set => this.Set(value);
        }

        public override Task OnLoadedAsync() => this.UpdateIsTalkAvailableAsync();

        public override void OnUnloaded() => this.CancelAnyOngoingTransmissions();

        public void CancelAnyOngoingTransmissions()
        {
            this.transmission?.Stop();
        }

        private async Task UpdateIsTalkAvailableAsync()
        {
            var camera = this.selectedLiveCameraService.SelectedCamera;
            this.IsTalkAvailable = camera != null && this.microphoneChecker.IsAnyMicrophoneAvailable
                && await this.isAudioTransmissionSupportedCache.IsAudioTransmissionSupportedAsync(camera.SerialNumber);
        }

        private async Task ToggleTalkAsync()
        {
            if (this.transmission != null)
            {
                this.transmission.Stop();
                return;
            }

            var camera = this.selectedLiveCameraService.SelectedCamera;
            if (camera == null)
            {
                return;
            }

            // A failed or cancelled transmission ends StartAsync normally (AudioTransmission logs it).
            var started = await this.audioTransmissionProvider.ProvideAsync(camera.Id);
            this.transmission = started;
            this.IsTalking = true;
            try
            {
                await started.StartAsync();
            }
            finally
            {
                this.transmission = null;
                this.IsTalking = false;
            }
        }
    }
}
