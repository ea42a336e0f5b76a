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

        /// <summary>
        /// The view model loaded with this view: the one unloaded when the view unloads, even if the
        /// data context has already left it.
        /// </summary>
        private object viewModel;

        private void PlaybackVideoControlLoaded(object sender, RoutedEventArgs e) => Load(DataContext);

        private void PlaybackVideoControlUnloaded(object sender, RoutedEventArgs e) => Load(null);

        /// <summary>
        /// The DataTemplate keeps this view when another video of the same type replaces the shown
        /// one (another camera): the old one is unloaded and the new one loaded.
        /// </summary>
        private void PlaybackVideoControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsLoaded)
            {
                Load(e.NewValue);
            }
        }

        private void Load(object newViewModel)
        {
            ViewLocator.NotifyUnloaded(viewModel);
            viewModel = newViewModel;
            ViewLocator.NotifyLoaded(viewModel);
        }
    }
}
