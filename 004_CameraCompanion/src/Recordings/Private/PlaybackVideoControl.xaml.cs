using System.Windows;
using System.Windows.Controls;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// Interaction logic for PlaybackVideoControl.xaml: the video element of the played recording;
    /// its view model streams while the element is loaded.
    /// </summary>
    internal partial class PlaybackVideoControl : UserControl
    {
        public PlaybackVideoControl()
        {
            InitializeComponent();
        }

        private void PlaybackVideoControlLoaded(object sender, RoutedEventArgs e) => ViewLocator.NotifyLoaded(DataContext);

        private void PlaybackVideoControlUnloaded(object sender, RoutedEventArgs e) => ViewLocator.NotifyUnloaded(DataContext);
    }
}
