using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Timeline.Private
{
    /// <summary>
    /// Sizes the timeline image to the visible width times the zoom level, zooms on Ctrl + mouse
    /// wheel, and turns a click or tap at an image x coordinate into a timeline position.
    /// </summary>
    internal class ZoomScrollBehavior : BehaviorBase<ScrollViewer>
    {
        private TimelineControlViewModel ViewModel => AssociatedObject?.DataContext as TimelineControlViewModel;

        public void PerformTimelineClick(double x)
        {
            var viewModel = ViewModel;
            if (viewModel == null || viewModel.TimelineImageWidth <= 0)
            {
                return;
            }

            var fraction = Math.Max(0, Math.Min(1, x / viewModel.TimelineImageWidth));
            viewModel.Position = TimeSpan.FromTicks((long)(fraction * viewModel.DateTimeInterval.Duration.Ticks));
        }

        protected override void Initialize()
        {
            base.Initialize();
            AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
            AssociatedObject.SizeChanged += OnSizeChanged;
            AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void Uninitialize()
        {
            AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
            AssociatedObject.SizeChanged -= OnSizeChanged;
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            base.Uninitialize();
        }

        /// <summary>
        /// A zoom that does not come from the wheel (the context menu, the reset on log-out) sizes the image too.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyPropertyChanged oldViewModel)
            {
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            if (e.NewValue is INotifyPropertyChanged newViewModel)
            {
                newViewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new date resets the zoom off the UI thread.
            if (e.PropertyName == nameof(TimelineControlViewModel.ZoomLevel))
            {
                AssociatedObject?.Dispatcher.BeginInvoke(new Action(UpdateImageWidth));
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateImageWidth();
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel == null || (Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                return;
            }

            var zoomAction = e.Delta > 0 ? ZoomAction.ZoomIn : ZoomAction.ZoomOut;
            if (viewModel.ZoomCommand.CanExecute(zoomAction))
            {
                // The point under the mouse keeps its place on the screen while zooming.
                var mouseX = e.GetPosition(AssociatedObject).X;
                var fraction = viewModel.TimelineImageWidth > 0 ? (AssociatedObject.HorizontalOffset + mouseX) / viewModel.TimelineImageWidth : 0;
                viewModel.ZoomCommand.Execute(zoomAction);
                UpdateImageWidth();
                AssociatedObject.ScrollToHorizontalOffset(fraction * viewModel.TimelineImageWidth - mouseX);
            }

            e.Handled = true;
        }

        private void UpdateImageWidth()
        {
            var viewModel = ViewModel;
            if (viewModel != null && AssociatedObject.ViewportWidth > 0)
            {
                viewModel.TimelineImageWidth = AssociatedObject.ViewportWidth * viewModel.ZoomLevel;
            }
        }
    }
}
