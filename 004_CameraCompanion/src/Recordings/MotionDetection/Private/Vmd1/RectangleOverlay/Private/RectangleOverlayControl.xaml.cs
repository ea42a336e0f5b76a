using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private
{
    /// <summary>
    /// Interaction logic for RectangleOverlayControl.xaml: hands the overlay's size to its view
    /// model, which scales the windows with it.
    /// </summary>
    internal partial class RectangleOverlayControl : UserControl
    {
        public RectangleOverlayControl()
        {
            InitializeComponent();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is RectangleOverlayControlViewModel viewModel)
            {
                viewModel.Width = e.NewSize.Width;
                viewModel.Height = e.NewSize.Height;
            }
        }
    }
}
