using Axis.UI.Mvvm;

namespace CameraCompanion.Media.Status
{
    /// <summary>
    /// Base of the status overlay view models: the status shown over the video and whether the
    /// overlay shows waiting.
    /// </summary>
    internal abstract class StatusControlViewModelBase : ViewModelBase
    {
        public CameraStatusBase Status
        {
            get => Get<CameraStatusBase>();
            protected set => Set(value);
        }

        public bool IsWaiting
        {
            get => Get<bool>();
            protected set => Set(value);
        }
    }
}
