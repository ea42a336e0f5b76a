using System;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.Media.Audio.Volume
{
    /// <summary>
    /// Shows and changes the stored volume and mute state, and passes the volume to play at (0 when
    /// muted) to the update action.
    /// </summary>
    internal abstract class VolumeIndicatorControlViewModel : ViewModelBase, IVolumeIndicatorControlViewModel
    {
        private readonly Action<int> updateVolumeAction;
        private readonly IVolumeSetting volumeSetting;
        private readonly IMuteSetting muteSetting;

        protected VolumeIndicatorControlViewModel(Action<int> updateVolumeAction, IVolumeSetting volumeSetting, IMuteSetting muteSetting)
        {
            this.updateVolumeAction = updateVolumeAction;
            this.volumeSetting = volumeSetting;
            this.muteSetting = muteSetting;
            MuteCommand = new RelayCommand(() =>
            {
                if (IsMuted)
                {
                    EnableAudio();
                }
                else
                {
                    DisableAudio();
                }
            });
        }

        public virtual bool IsEnabled => true;

        public bool IsMuted => muteSetting.Value;

        public int Volume
        {
            get => volumeSetting.Value;
            set
            {
                volumeSetting.Value = value;
                UpdateVolume();
                NotifyAllPropertiesChanged();
            }
        }

        public ICommand MuteCommand { get; }

        public override void OnLoaded()
        {
            base.OnLoaded();
            UpdateVolume();
        }

        protected void DisableAudio()
        {
            muteSetting.Value = true;
            UpdateVolume();
            NotifyAllPropertiesChanged();
        }

        protected void EnableAudio()
        {
            muteSetting.Value = false;
            UpdateVolume();
            NotifyAllPropertiesChanged();
        }

        private void UpdateVolume()
        {
            updateVolumeAction(IsMuted ? 0 : Volume);
        }
    }
}
