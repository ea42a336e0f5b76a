using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    /// <summary>
    /// Frame rate choice for one stream. A frame rate of 0 means unlimited: it is offered as the
    /// max frame rate choice where the stream supports it, and otherwise the default rate is used.
    /// </summary>
    internal class FrameRateViewModel : ViewModelBase, IFrameRateViewModel
    {
        private const int UnlimitedFrameRate = 0;
        private readonly bool isSupportingUnlimitedFrameRate;

        public FrameRateViewModel(FrameRateViewModelParameters parameters)
        {
            isSupportingUnlimitedFrameRate = parameters.IsSupportingUnlimitedFrameRate;
            var isUnlimited = parameters.InitialFrameRate == UnlimitedFrameRate;
            SelectedFrameRate = isUnlimited ? parameters.DefaultFrameRate : parameters.InitialFrameRate;
            IsMaxFrameRate = isUnlimited;
        }

        public int SelectedFrameRate
        {
            get => Get<int>();
            set => Set(value);
        }

        public bool IsMaxFrameRate
        {
            get => Get<bool>();
            set
            {
                Set(value && isSupportingUnlimitedFrameRate);
                OnPropertyChanged(nameof(IsFrameRateControlEnabled));
            }
        }

        public bool IsFrameRateControlEnabled => !IsMaxFrameRate;

        public int GetFrameRate() => IsMaxFrameRate ? UnlimitedFrameRate : SelectedFrameRate;
    }
}
