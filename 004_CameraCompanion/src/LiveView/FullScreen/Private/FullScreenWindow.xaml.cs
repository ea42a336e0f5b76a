using System.Windows;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// The full-screen window of the live view; all behaviour is in the markup and the view model.
    /// </summary>
    internal partial class FullScreenWindow : Window
    {
        public FullScreenWindow()
        {
            InitializeComponent();
        }
    }
}
