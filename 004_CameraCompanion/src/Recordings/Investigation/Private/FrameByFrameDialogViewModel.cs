namespace CameraCompanion.Recordings.Investigation.Private
{
    using Axis.UI.Mvvm;

    using Telvonex.Dewarp;

    /// <summary>
    /// The frame-by-frame dialog opened from the recordings page. It keeps the dewarp view of the
    /// main playback it was opened from, so stepped frames are shown as the user saw them.
    /// </summary>
    internal class FrameByFrameDialogViewModel : DialogViewModelBase, IFrameByFrameDialogViewModel
    {
        public FrameByFrameDialogViewModel(IFrameByFrameControlViewModel frameByFrameControlViewModel)
        {
            this.FrameByFrameControlViewModel = frameByFrameControlViewModel;
            frameByFrameControlViewModel.Closed += (sender, e) => this.Close(false);
        }

        public IFrameByFrameControlViewModel FrameByFrameControlViewModel { get; }

        public DewarpData DewarpData
        {
            get => this.Get<DewarpData>();
            private set => this.Set(value);
        }

        public void SetInitialDewarpData(DewarpData dewarpData)
        {
            this.DewarpData = dewarpData;
            this.FrameByFrameControlViewModel.DewarpData = dewarpData;
        }
    }
}
