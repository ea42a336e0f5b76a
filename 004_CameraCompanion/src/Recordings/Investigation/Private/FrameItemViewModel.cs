namespace CameraCompanion.Recordings.Investigation.Private
{
    using System;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    using Axis.UI.Mvvm;

    /// <summary>
    /// One decoded frame of the frame-by-frame viewer, shown as the current frame or as a thumbnail
    /// at an offset from it; clicking a thumbnail navigates to its frame.
    /// </summary>
    internal class FrameItemViewModel : ViewModelBase, IFrameItemViewModel
    {
        private readonly int offset;

        public FrameItemViewModel(BitmapSource frame, DateTime frameTime, int position, int offset, Action<int> navigateToFrame)
        {
            this.Frame = frame;
            this.FrameTime = frameTime;
            this.Position = position;
            this.offset = offset;
            this.NavigateToFrameCommand = new RelayCommand(() => navigateToFrame(position));
        }

        public ICommand NavigateToFrameCommand { get; }

        public BitmapSource Frame { get; }

        public DateTime FrameTime { get; }

        public int Position { get; }

        /// <summary>
        /// Frames before the current one are negative ("-2"), after it positive ("+1"); the
        /// current frame has no offset text.
        /// </summary>
        public string PositionOffsetText => this.offset == 0 ? string.Empty : this.offset.ToString("+0;-0");

        public bool HasImageFrame => this.Frame != null;

        public string TimeText => this.FrameTime.ToLocalTime().ToString("HH:mm:ss.fff");

        public string ToolTipText => $"Frame {this.Position + 1}, {this.TimeText}";
    }
}
