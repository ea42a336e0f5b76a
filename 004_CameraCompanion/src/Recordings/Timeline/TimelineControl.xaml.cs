/*
 * Code-behind for the recording timeline. Thumb drags and single touch taps become timeline clicks
 * on ScrollBehavior, and the drag state is pushed out through IsMouseDown. A two-finger tap or a
 * hold opens the context menu. The camera name column width is saved in static fields on unload
 * and reused on the next load, but only while the longest camera name length stays the same.
 */
namespace CameraCompanion.Recordings.Timeline
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Axis.UI.Controls;

    using CameraCompanion.Recordings.Timeline.Private;

    /// <summary>
    /// Interaction logic for TimelineControl.xaml
    /// </summary>
    internal partial class TimelineControl
    {
        private const int CameraNameColumn = 0;

        /// <summary>
        /// Compared with differences of StylusSystemGestureEventArgs.Timestamp, so it is in that
        /// timestamp's units.
        /// </summary>
        private const int TicksBetweenTouches = 100;

        /// <summary>
        /// Timestamp of the last multi-touch tap or accepted single tap.
        /// </summary>
        private int ticksAtLastTouch;

        public TimelineControl()
        {
            this.InitializeComponent();
            // A drag of the position thumb tells the view model, which then moves playback along.
            this.SetBinding(IsMouseDownProperty, new System.Windows.Data.Binding(nameof(IsMouseDown)) { Mode = System.Windows.Data.BindingMode.OneWayToSource });
        }

        public static readonly DependencyProperty IsMouseDownProperty = DependencyProperty.Register(nameof(IsMouseDown), typeof(bool), typeof(TimelineControl));

        public bool IsMouseDown
        {
            get { return (bool)GetValue(IsMouseDownProperty); }
            set { this.SetValue(IsMouseDownProperty, value); }
        }

        private void DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            this.IsMouseDown = true;
        }

        private void DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The thumb's current Canvas.Left plus the horizontal change of this delta is passed
            // on as the click X position.
            this.ScrollBehavior.PerformTimelineClick(System.Windows.Controls.Canvas.GetLeft(this.PositionThumb) + e.HorizontalChange);
        }

        private void DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            this.IsMouseDown = false;
        }

        /// <summary>
        /// These fields are static, so every TimelineControl shares them and they outlive a control
        /// that is unloaded and recreated.
        /// </summary>
        private static int lastLongestCameraName;

        private static double lastCameraNameColumnWidth;

        private void CameraListGridOnLoaded(object sender, RoutedEventArgs e)
        {
            var longestCameraName = this.GetLengthOfLongestCameraName();

            var cameraColumnDefinition = this.CameraListGrid.ColumnDefinitions[CameraNameColumn];
            // Restores the saved width only when the longest name length matches the last load. If
            // names grow from 8 to 12 characters, the column keeps its current measured width
            // instead.
            cameraColumnDefinition.Width = lastLongestCameraName == longestCameraName ? new GridLength(lastCameraNameColumnWidth) : new GridLength(cameraColumnDefinition.ActualWidth);
            lastLongestCameraName = longestCameraName;
        }

        private void CameraListGridOnUnloaded(object sender, RoutedEventArgs e)
        {
            // Saved here and read on the next load.
            lastCameraNameColumnWidth = this.CameraListGrid.ColumnDefinitions[CameraNameColumn].ActualWidth;
        }        

        private int GetLengthOfLongestCameraName()
        {
            var cameras = (this.DataContext as TimelineControlViewModel).Cameras;
            // An empty camera list gives 0, so Max is never called on an empty sequence.
            if (!cameras.Any())
            {
                return 0;
            }

            return cameras.Select(c => c.Name.Length).Max();
        }

        private void PreviewOnStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            if (e.SystemGesture == SystemGesture.TwoFingerTap || e.SystemGesture == SystemGesture.HoldEnter)
            {            
                // The menu is opened from code, and the gesture is marked handled so it goes no
                // further.
                this.ContextGrid.ContextMenu.PlacementTarget = this.ContextGrid;
                this.ContextGrid.ContextMenu.IsOpen = true;
                e.Handled = true;
            }
            else if (e.SystemGesture == SystemGesture.Tap)
            {
                if (this.ImageListBox.AreAnyTouchesOver)
                {
                    if (this.ImageListBox.TouchesOver.Count() > 1 /* One is the stylus touch */)
                    {
                        // A multi-touch tap only records its timestamp, which blocks single taps
                        // that come soon after it.
                        this.ticksAtLastTouch = e.Timestamp;
                    }
                    else
                    {
                        // A single tap counts as a timeline click only if it falls more than
                        // TicksBetweenTouches away from the last multi-touch or accepted tap.
                        if (System.Math.Abs(this.ticksAtLastTouch - e.Timestamp) > TicksBetweenTouches)
                        {
                            // X is taken relative to ImageListBox.
                            this.ScrollBehavior.PerformTimelineClick(e.GetPosition(this.ImageListBox).X);                            
                            this.ticksAtLastTouch = e.Timestamp;
                            e.Handled = true;
                        }
                    }
                }
            }
        }
    }
}
