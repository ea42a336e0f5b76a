using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.LiveView.Private
{
    internal partial class MainVideoControl : UserControl
    {
        /// <summary>
        /// One wheel notch; each notch is one zoom step, forward zooms in.
        /// </summary>
        private const int WheelNotch = 120;

        public MainVideoControl()
        {
            // Loads the XAML, which layers StatusControl over VideoControl in one grid cell.
            InitializeComponent();
        }

        /// <summary>
        /// A click centres a PTZ camera on that point, given in pixels of the video's own resolution. Under digital PTZ
        /// the dewarp behaviour takes the click and the wheel instead.
        /// </summary>
        private void VideoMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is IMainVideoControlViewModel viewModel && !viewModel.IsUsingDigitalPtz && VideoControl.ActualWidth > 0 && VideoControl.ActualHeight > 0)
            {
                var position = e.GetPosition(VideoControl);
                var point = new Point(position.X * viewModel.Resolution.Width / VideoControl.ActualWidth,
                    position.Y * viewModel.Resolution.Height / VideoControl.ActualHeight);
                if (viewModel.PtzCenterOnPointCommand.CanExecute(point))
                {
                    viewModel.PtzCenterOnPointCommand.Execute(point);
                }
            }
        }

        private void VideoMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var steps = e.Delta / WheelNotch;
            if (DataContext is IMainVideoControlViewModel viewModel && !viewModel.IsUsingDigitalPtz && steps != 0 && viewModel.PtzZoomCommand.CanExecute(steps))
            {
                viewModel.PtzZoomCommand.Execute(steps);
            }
        }
    }
}
