/*
 * Hosts the recordings view and republishes two elements of its main playback control as
 * dependency properties. The status control is copied once at construction. The video element is
 * looked up again each time the playback content control's Content changes. That content watch is
 * attached on Loaded and removed on Unloaded through one shared DependencyPropertyDescriptor.
 * Parts shown with a view model as DataContext pass their load and unload to the view locator, and
 * touch gestures open the playback control's context menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CameraCompanion.Recordings.Private;

namespace CameraCompanion.Recordings
{
	public partial class RecordingsControl
	{
		public static readonly DependencyProperty MainVideoProperty =
			DependencyProperty.Register(
				"MainVideo",
				typeof (FrameworkElement),
				typeof (RecordingsControl));

		public static readonly DependencyProperty StatusControlProperty =
			DependencyProperty.Register(
				"StatusControl",
				typeof (FrameworkElement),
				typeof (RecordingsControl));

		private System.ComponentModel.DependencyPropertyDescriptor descriptor;

		public RecordingsControl()
		{
			InitializeComponent();

			// Named XAML elements exist only after InitializeComponent, so this copy must follow
			// it.
			StatusControl = MainPlaybackControl.StatusControl;
		}

		public FrameworkElement MainVideo
		{
			get { return (FrameworkElement) GetValue(MainVideoProperty); }
			set { SetValue(MainVideoProperty, value); }
		}

		public FrameworkElement StatusControl
		{
			get { return (FrameworkElement) GetValue(StatusControlProperty); }
			set { SetValue(StatusControlProperty, value); }
		}

		/// <summary>
		/// Runs on every Content change of the playback content control. Empty content clears
		/// MainVideo. Otherwise it walks from the content control to its ContentPresenter, then to
		/// the inner presenter built from the PlaybackVideoControlViewModel data template, and
		/// exposes that template's PlaybackVideoControl.VideoControl. If any step finds nothing,
		/// MainVideo keeps its earlier value.
		/// </summary>
		private void ContentChanged(object sender, EventArgs e)
		{
			var contentControl = (ContentControl) sender;
			if (!contentControl.HasContent)
			{
				MainVideo = null;
				return;
			}

			var key = new DataTemplateKey(typeof (PlaybackVideoControlViewModel));
			var dataTemplate = MainPlaybackControl.FindResource(key) as DataTemplate;
			var contentPresenter = VisualTreeHelper.GetChild(contentControl, 0) as ContentPresenter;
			if (contentPresenter == null || dataTemplate == null)
			{
				return;
			}

			// ApplyTemplate builds the presenter's visual children now, before layout, so the
			// following GetChild can find them.
			contentPresenter.ApplyTemplate();
			var viewModelContentPresenter = VisualTreeHelper.GetChild(contentPresenter, 0) as ContentPresenter;
			if (viewModelContentPresenter == null)
			{
				return;
			}

			viewModelContentPresenter.ApplyTemplate();
			// FindName resolves the element within the template instance applied to this
			// particular presenter.
			var playbackVideoControl = dataTemplate.FindName("PlaybackVideoControl", viewModelContentPresenter) as PlaybackVideoControl;
			if (playbackVideoControl != null)
			{
				MainVideo = playbackVideoControl.VideoControl;
			}
		}

		private void RecordingsControlLoaded(object sender, RoutedEventArgs e)
		{
			// Kept in a field so Unloaded removes the same handler from the same descriptor.
			descriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof (ContentControl));
			descriptor.AddValueChanged(MainPlaybackControl.PlaybackContentControl, ContentChanged);
		}

		private void RecordingsControlUnloaded(object sender, RoutedEventArgs e)
		{
			// Relies on Loaded having run first, since only Loaded creates the descriptor.
			descriptor.RemoveValueChanged(MainPlaybackControl.PlaybackContentControl, ContentChanged);
		}

		/// <summary>
		/// A part shown with its view model as DataContext loads that view model, as the views the
		/// template selector finds do.
		/// </summary>
		private void PartLoaded(object sender, RoutedEventArgs e)
		{
			Axis.UI.Mvvm.ViewLocator.NotifyLoaded(((FrameworkElement) sender).DataContext);
		}

		private void PartUnloaded(object sender, RoutedEventArgs e)
		{
			// Counterpart to PartLoaded, passing the same DataContext to the view locator.
			Axis.UI.Mvvm.ViewLocator.NotifyUnloaded(((FrameworkElement) sender).DataContext);
		}

		private void SystemGesture(object sender, StylusSystemGestureEventArgs e)
		{
			// Touch press-and-hold or a two-finger tap opens the playback control's context menu,
			// anchored to that control through PlacementTarget.
			if (e.SystemGesture == System.Windows.Input.SystemGesture.HoldEnter || e.SystemGesture == System.Windows.Input.SystemGesture.TwoFingerTap)
			{
				MainPlaybackControl.ContextMenu.PlacementTarget = MainPlaybackControl;
				MainPlaybackControl.ContextMenu.IsOpen = true;
			}
		}
	}
}
