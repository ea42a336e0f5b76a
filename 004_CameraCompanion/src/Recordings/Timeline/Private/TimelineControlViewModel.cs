/*
 * Drives a recording timeline that shows one row per camera, or a single combined row, with a
 * play-position marker over a search interval. Camera collection notifications add, update, remove
 * and reorder the row items and mirror them into the export view model. Search events reset the
 * interval and clear row images, and timeline image events fill them back in and rebuild a
 * combined brush. The marker's Position is kept relative to DateTimeInterval.Start: clock ticks
 * move it while the mouse is up, and dragging writes it back to the timeline service as an
 * absolute time. Selection, aggregation and zoom changes all re-notify every bound property.
 */
namespace CameraCompanion.Recordings.Timeline.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Media;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Axis.UI.UIDispatcher;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.CollectionChanges;
    using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
    using CameraCompanion.Properties;
    using CameraCompanion.Recordings.Export;
    using CameraCompanion.Recordings.Playback;
    using CameraCompanion.Recordings.Timeline.Private.GoToTime;
    using CameraCompanion.Recordings.ToolBar;

    [SingleInstance]
    internal class TimelineControlViewModel : ViewModelBase, ITimelineControlViewModel
    {
        /// <summary>
        /// Horizontal spacing for export markers; TimelineImageWidth divides it by the image width
        /// to get the marker width as a fraction of a day.
        /// </summary>
        private const double ExportMarkerSpacing = 15.0;
        /// <summary>
        /// Upper zoom clamp. Zoom steps double from 1, so eight zoom-ins reach it: 1, 2, 4, ...
        /// 256.
        /// </summary>
        private const double MaxZoom = 256;
        private const double NoZoom = 1.0; 
        private readonly IDispatcherService dispatcherService;
        private readonly ITimelineImageService timelineImageService;
        private readonly IExportViewModel exportViewModel;
        private readonly IGoToTimeDialogViewModel gotoTimeDialogViewModel;
        private readonly IDatePickerControlViewModel datePickerControlViewModel;
        private readonly IViewService viewService;
        private readonly IPlaybackService playbackService;
        /// <summary>
        /// Factory that builds a row item from a camera, an initial brush and its initial
        /// visibility.
        /// </summary>
        private readonly Func<Camera, Brush, bool, ITimelineControlItemViewModel> timelineControlItemProvider;
        /// <summary>
        /// Row items in display order; handlers on other threads lock this collection while
        /// touching rows and brushes.
        /// </summary>
        private readonly ObservableCollection<ITimelineControlItemViewModel> timelineItems;
        private readonly ITimelineService timelineService;

        public TimelineControlViewModel(
            IExportViewModel exportViewModel,
            IGoToTimeDialogViewModel gotoTimeDialogViewModel,
            IDatePickerControlViewModel datePickerControlViewModel,
            ITimelineImageService timelineImageService,
            ITimelineService timelineService,
            IDispatcherService dispatcherService,
            IViewService viewService,
            IRecordingSearchService recordingSearchService,
            IPlaybackService playbackService,
            ICameraCollectionChangeNotifier cameraCollectionChangeNotifier,
            ISchedulerProvider schedulerProvider,
            Func<Camera, Brush, bool, ITimelineControlItemViewModel> timelineControlItemProvider)
        {
            this.exportViewModel = exportViewModel;
            this.gotoTimeDialogViewModel = gotoTimeDialogViewModel;
            this.datePickerControlViewModel = datePickerControlViewModel;
            this.timelineService = timelineService;

            this.dispatcherService = dispatcherService;
            this.timelineImageService = timelineImageService;
            this.viewService = viewService;

            this.playbackService = playbackService;
            this.timelineControlItemProvider = timelineControlItemProvider;

            // Handlers are attached before the collection and interval exist below, so these
            // events must not fire during construction.
            this.timelineService.Tick += this.RecordingTicked;
            this.playbackService.SelectedCameraChanged += this.SelectedCameraChanged;
            this.playbackService.SearchStatusUpdated += this.SearchStatusUpdated;
            recordingSearchService.SearchStarted += this.SearchStarted;
            this.timelineImageService.CameraTimelineChanged += this.TimelineChanged;
            // Subscribes through the property, which returns the same injected date picker
            // instance.
            DatePickerControlViewModel.DateChanged += this.DateChanged;

            this.ZoomCommand = new RelayCommand(this.CalcZoomStep);
            this.GoToTimeCommand = new RelayCommand(this.OpenGoToTimeDialog);

            this.timelineItems = new ObservableCollection<ITimelineControlItemViewModel>();
            // Starts with a one-day span from yesterday's midnight to today's midnight.
            this.DateTimeInterval = new DateTimeInterval(DateTime.Now.Date.AddDays(-1), DateTime.Now.Date);
            this.StepLeftCommand = new RelayCommand(playbackService.JumpBackward);
            this.StepRightCommand = new RelayCommand(playbackService.JumpForward);
            this.NextItemCommand = new RelayCommand(this.SelectNext);
            this.PreviousItemCommand = new RelayCommand(this.SelectPrevious);
            this.IsTimelineAggregated = false;
            // Setting ZoomLevel also raises change notifications for every property.
            this.ZoomLevel = NoZoom;

            // Camera changes are handled on the scheduler from schedulerProvider, so row edits
            // happen on that scheduler's thread rather than the notifier's.
            cameraCollectionChangeNotifier.CameraCollectionChanges.ObserveOn(schedulerProvider.GetScheduler()).Subscribe(this.OnCameraCollectionChanged);
        }

        public IExportViewModel ExportViewModel => this.exportViewModel;

        public IDatePickerControlViewModel DatePickerControlViewModel => this.datePickerControlViewModel;

        public ICommand NextItemCommand { get; }

        public ICommand PreviousItemCommand { get; }
        
        public ICommand ZoomCommand { get; }
        
        public ICommand GoToTimeCommand { get; }
        
        public ICommand StepLeftCommand { get; }

        public ICommand StepRightCommand { get; }

        public bool CanZoomIn => this.ZoomLevel < MaxZoom;

        /// <summary>
        /// Expanding or collapsing only makes sense with at least two rows to combine.
        /// </summary>
        public bool CanExpand => this.timelineItems.Count > 1;

        /// <summary>
        /// When the rows are combined the tooltip offers to expand them, and otherwise to collapse
        /// them.
        /// </summary>
        public string ExpanderToolTip => this.IsTimelineAggregated ? Resources.TimelineExpander_Expand : Resources.TimelineExpander_Collapse;

        public bool CanZoomOut => this.ZoomLevel > NoZoom;

        public double TimelineImageWidth
        {
            get
            {
                return this.Get<double>();
            }

            set
            {
                // Only a real width change is passed on, which avoids re-rendering images and
                // recomputing markers for repeated layout passes.
                if (this.TimelineImageWidth != value)
                {
                    this.Set(value);
                    this.timelineImageService.ReportNewTimelineWidth(value);
                    // For example, a 1500 pixel width gives 15 / 1500 = 0.01 day, about 14.4
                    // minutes; below 15 pixels the ratio exceeds 1 and is capped at one day.
                    this.ExportViewModel.MarkerWidth = TimeSpan.FromDays(Math.Min(ExportMarkerSpacing / value, 1));
                    // The export markers are placed over the same width as the timeline image.
                    this.ExportViewModel.TimelineWidthInPixels = value;
                }
            }
        }
        
        public bool IsTimelineAggregated
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                // Runs on every set, even with an unchanged value, so row visibility is always
                // re-derived from the current selection.
                this.Set(value);
                this.UpdateItemVisibilitySelection();
                this.NotifyAllPropertiesChanged();
            }
        }

        public Brush AggregatedTimelineBrush
        {
            get
            {
                return this.Get<Brush>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// The row collection itself is exposed, so the view sees adds, removes and moves directly.
        /// </summary>
        public ObservableCollection<ITimelineControlItemViewModel> DisplayedTimelineItems => this.timelineItems;

        public IEnumerable<Camera> Cameras => this.timelineItems.Select(item => item.Camera);
        
        public DateTimeInterval DateTimeInterval
        {
            get
            {
                return this.Get<DateTimeInterval>();
            }

            private set
            {
                // Only a new interval is forwarded to the export view model.
                if (value != this.DateTimeInterval)
                {
                    this.Set(value);
                    this.exportViewModel.DateTimeInterval = value;
                }

                // Runs even when the interval is unchanged, re-deriving the relative marker from
                // the timeline service's absolute position.
                this.UpdateMarkerPosition(this.timelineService.Position);
            }
        }
        
        public TimeSpan Position
        {
            get
            {
                return this.Get<TimeSpan>();
            }

            // Position is relative to DateTimeInterval.Start and is clamped to the range 0 through
            // Duration, so a drag past either end pins the marker to that end.
            set
            {
                if (value < TimeSpan.Zero)
                {
                    this.Set(TimeSpan.Zero);
                }
                else if (value > this.DateTimeInterval.Duration)
                {
                    this.Set(this.DateTimeInterval.Duration);
                }
                else
                {
                    this.Set(value);
                }

                // Only a user drag pushes the position back; clock updates arrive through
                // UpdateMarkerPosition, which skips this while the mouse is up.
                if (this.IsMouseDown)
                {
                    if (!this.IsTimelineAggregated)
                    {
                        // During a drag the selection follows whichever row is flagged IsSelected,
                        // which can change playback's selected camera.
                        this.SelectedTimelineItemViewModel = this.timelineItems.FirstOrDefault(timelineControlItemViewModel => timelineControlItemViewModel.IsSelected);
                    }

                    // Converts back to absolute time, e.g. a start of 00:00 and a marker of 06:30
                    // sets the service to 06:30 on that date.
                    this.timelineService.Position = this.DateTimeInterval.Start + this.Position;
                }
            }
        }

        public DateTime SearchTime
        {
            get
            {
                return this.Get<DateTime>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Maps SearchTime onto the image width by its share of the interval: with a one-day
        /// interval, SearchTime six hours after Start and a width of 800, the result is 0.25 * 800
        /// = 200.
        /// </summary>
        public double RecordingEndPixelPosition
        {
            get
            {
                var deltaTime = this.SearchTime - this.DateTimeInterval.Start;
                var pixelPosition = (deltaTime.Ticks / (double)this.DateTimeInterval.Duration.Ticks) * this.TimelineImageWidth;

                // Times after the interval end pin to the right edge, times before Start to 0.
                if (pixelPosition >= this.TimelineImageWidth)
                {
                    return this.TimelineImageWidth;
                }
                else if (pixelPosition < 0)
                {
                    return 0;
                }

                return pixelPosition;
            }
        }

        public bool IsMouseDown
        {
            get
            {
                return this.Get<bool>();
            }

            // Holding the mouse down puts the timeline service into preview mode for the whole
            // drag.
            set
            {
                this.Set(value);
                this.timelineService.IsPreviewing = value;
            }
        }

        public bool IsAnyCameraSearching => this.timelineItems.Any(c => c.IsSearching);

        public double ZoomLevel
        {
            get
            {
                return this.Get<double>();
            }

            // Values are clamped to 1 through MaxZoom; halving from 1 gives 0.5, which is stored
            // as 1.
            set
            {
                if (value > MaxZoom)
                {
                    this.Set(MaxZoom);
                }
                else if (value < NoZoom)
                {
                    this.Set(NoZoom);
                }
                else
                {
                    this.Set(value);
                }

                this.NotifyAllPropertiesChanged();
            }
        }

        public ITimelineControlItemViewModel SelectedTimelineItemViewModel
        {
            get
            {
                return this.Get<ITimelineControlItemViewModel>();
            }

            set
            {
                // Only a real change is acted on, which stops SelectedCameraChanged from looping
                // back through playbackService.SetSelectedCamera.
                if (value != this.SelectedTimelineItemViewModel)
                {
                    this.Set(value);

                    Camera selectedCamera = null;
                    if (value != null)
                    {
                        selectedCamera = value.Camera;
                    }

                    Log.Info("Selected camera: {0}", selectedCamera);
                    // Clearing the selection passes a null camera; the absolute marker time is
                    // given so playback can start at the same point.
                    this.playbackService.SetSelectedCamera(selectedCamera, this.DateTimeInterval.Start + this.Position);
                    this.exportViewModel.SelectedExportItemChanged(this.SelectedTimelineItemViewModel);
                    // Re-derives row flags so IsSelected and, when combined, the single visible
                    // row follow the new selection.
                    this.UpdateItemVisibilitySelection();
                    this.NotifyAllPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Marks every current row as searching before the date picker refresh, so rows show a
        /// searching state until status updates say otherwise.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            foreach (var timelineItem in this.timelineItems)
            {
                timelineItem.IsSearching = true;
            }

            await this.datePickerControlViewModel.RefreshAsync();
        }

        /// <summary>
        /// Action values not listed here are ignored.
        /// </summary>
        private void OnCameraCollectionChanged(CameraCollectionChangeNotification notification)
        {
            switch (notification.Action)
            {
                case CameraCollectionChangeAction.Added:
                    this.AddCameras(notification.Cameras);
                    break;
                case CameraCollectionChangeAction.Updated:
                    this.UpdateCameras(notification.Cameras);
                    break;
                case CameraCollectionChangeAction.Removing:
                    this.RemoveCameras(notification.Cameras);
                    break;
                case CameraCollectionChangeAction.Reordered:
                    this.ReorderCameras(notification.Cameras);
                    break;
            }
        }

        private void AddCameras(IEnumerable<Camera> camerasToAdd)
        {
            // New rows start visible only when rows are not combined, matching
            // UpdateItemVisibilitySelection.
            var isTimelineVisible = !this.IsTimelineAggregated;

            foreach (var camera in camerasToAdd)
            {
                var localCamera = camera;
                // Cameras whose Id already has a row are skipped, so repeated Added notifications
                // do not create duplicates.
                if (!this.timelineItems.Contains(c => c.CameraId == localCamera.Id))
                {
                    // New rows start with no brush; the image arrives later through
                    // TimelineChanged.
                    var timelineControlItemViewModel = this.timelineControlItemProvider(camera, null, isTimelineVisible);
                    this.timelineItems.Add(timelineControlItemViewModel);
                    this.exportViewModel.AddExportItem(timelineControlItemViewModel);
                }
            }

            // Restores the selection when playback already has a camera selected before its row
            // existed.
            if (this.SelectedTimelineItemViewModel == null && this.playbackService.SelectedCamera != null)
            {
                this.SelectedTimelineItemViewModel = this.timelineItems.FirstOrDefault(item => item.CameraId == this.playbackService.SelectedCamera.Id);
            }
        }

        private void RemoveCameras(IEnumerable<Camera> camerasToRemove)
        {
            Parameter.RequiresNotNull(camerasToRemove, nameof(camerasToRemove));
            foreach (var camera in camerasToRemove)
            {
                var cameraInTimeline = this.timelineItems.FirstOrDefault(c => c.CameraId == camera.Id);
                if (cameraInTimeline != null)
                {
                    this.timelineItems.Remove(cameraInTimeline);
                    this.exportViewModel.RemoveExportItem(cameraInTimeline);
                }
            }

            // With one row or none there is nothing to combine, so the combined view is turned
            // off.
            if (!this.CanExpand)
            {
                this.IsTimelineAggregated = false;
            }

            this.NotifyAllPropertiesChanged();
        }

        private void UpdateCameras(IEnumerable<Camera> camerasToUpdate)
        {
            Parameter.RequiresNotNull(camerasToUpdate, nameof(camerasToUpdate));
            foreach (var camera in camerasToUpdate)
            {
                var cameraInTimeline = this.timelineItems.FirstOrDefault(c => c.CameraId == camera.Id);
                if (cameraInTimeline != null)
                {
                    // Only the Camera on an existing row is replaced; row order and selection stay
                    // as they are.
                    cameraInTimeline.Camera = camera;
                }
            }
        }

        private void ReorderCameras(IEnumerable<Camera> reorderedCameras)
        {
            Parameter.RequiresNotNull(reorderedCameras, nameof(reorderedCameras));

            // A count mismatch means the lists describe different camera sets, so nothing is
            // moved.
            if (reorderedCameras.Count() != this.timelineItems.Count)
            {
                Log.Info("Reordered cameras and cameras in viewmodel have different count. Reordered cameras: {0}, viewmodel cameras {1}", reorderedCameras.Count(), this.timelineItems.Count);
                return;
            }

            // Each pass moves the row for position i into place. For rows A, B, C and new order C,
            // A, B: pass 0 moves C to the front giving C, A, B, and passes 1 and 2 already match.
            for (var i = 0; i < reorderedCameras.Count(); i++)
            {
                var cameraId = reorderedCameras.ElementAt(i).Id;
                if (this.timelineItems[i].CameraId != cameraId)
                {
                    var timelineControlItemViewModel = this.timelineItems.FirstOrDefault(c => c.CameraId == cameraId);
                    if (timelineControlItemViewModel != null)
                    {
                        this.timelineItems.Remove(timelineControlItemViewModel);
                        this.timelineItems.Insert(i, timelineControlItemViewModel);
                    }
                }
            }
        }

        private void UpdateItemVisibilitySelection()
        {
            // With nothing selected the first row is treated as selected, or no row when the list
            // is empty.
            var selectedTimelineControlItemViewModel = this.SelectedTimelineItemViewModel ?? this.timelineItems.FirstOrDefault();
            var aggregatedItem = this.IsTimelineAggregated ? selectedTimelineControlItemViewModel : null;

            foreach (var item in this.timelineItems)
            {
                item.IsSelected = item == selectedTimelineControlItemViewModel;
                // A null aggregatedItem means rows are not combined, so every row is visible;
                // otherwise only the selected row is.
                item.IsVisible = aggregatedItem == null || item == aggregatedItem;
            }
        }

        private void UpdateMarkerPosition(DateTime newClockPosition)
        {
            // Skipped while the user drags, so clock ticks do not fight the drag marker.
            if (!this.IsMouseDown)
            {
                this.Position = newClockPosition - this.DateTimeInterval.Start;
            }
        }

        private void RecordingTicked(object sender, TickEventArgs e)
        {
            this.UpdateMarkerPosition(e.Position);
        }

        private void SearchStarted(object sender, SearchStartedEventArgs e)
        {
            Log.Info("Clearing timeline data for new recording search.");

            // Shares the lock with TimelineChanged so an image from the old search cannot be
            // applied while brushes are being cleared.
            lock (this.timelineItems)
            {
                this.SearchTime = e.SearchTime;
                // Set before clearing brushes so TimelineChanged compares incoming images against
                // the new interval.
                this.DateTimeInterval = e.SearchInterval;

                foreach (var timelineItem in this.timelineItems)
                {
                    timelineItem.TimelineBrush = null;
                }

                // All brushes are null at this point, so this clears the combined brush.
                this.CombineTimelines();
            }
        }

        private void CombineTimelines()
        {
            // Also true for an empty row list, so the indexing of the first brush below always has
            // at least one brush.
            if (this.timelineItems.All(item => item.TimelineBrush == null))
            {
                this.AggregatedTimelineBrush = null;
                return;
            }

            // The brush list is taken now, outside the UI dispatch, so later row changes do not
            // alter what is drawn.
            var timelineBrushes = this.timelineItems.Select(item => (VisualBrush)item.TimelineBrush).Where(brush => brush != null).ToList();

            this.dispatcherService.BeginDispatchOnUIThread(() =>
            {
                var drawingVisual = new DrawingVisual();
                using (var drawingContext = drawingVisual.RenderOpen())
                {
                    foreach (var brush in timelineBrushes)
                    {
                        // Every brush is drawn at the origin at its own size, so the row images
                        // are stacked over one another into one picture.
                        drawingContext.DrawRectangle(brush, null, new System.Windows.Rect(0, 0, brush.Viewbox.Width, brush.Viewbox.Height));
                    }
                }

                var visualBrush = new VisualBrush(drawingVisual);
                visualBrush.Stretch = Stretch.None;
                // The combined viewbox takes the first brush's size, with the fraction truncated.
                double viewboxWidth = (int)timelineBrushes[0].Viewbox.Width;
                double viewboxHeight = (int)timelineBrushes[0].Viewbox.Height;

                visualBrush.Viewbox = new System.Windows.Rect(0, 0, viewboxWidth, viewboxHeight);
                visualBrush.ViewboxUnits = BrushMappingMode.Absolute;

                this.AggregatedTimelineBrush = visualBrush;
                this.NotifyAllPropertiesChanged();
              });
        }

        private void TimelineChanged(object sender, CameraTimelineChangedEventArgs e)
        {
            lock (this.timelineItems)
            {
                var cameraInTimeline = this.timelineItems.FirstOrDefault(c => c.CameraId == e.CameraId);
                if (cameraInTimeline == null)
                {
                    return;
                }

                // Images computed for a different interval are not applied, but the combined brush
                // is still rebuilt.
                if (this.DateTimeInterval == e.SearchInterval)
                {
                    cameraInTimeline.TimelineBrush = e.TimelineBrush;
                }

                this.CombineTimelines();
            }
        }

        private void SelectedCameraChanged(object sender, EventArgs e)
        {
            if (this.playbackService.SelectedCamera == null)
            {
                this.SelectedTimelineItemViewModel = null;
                return;
            }

            // Becomes null if playback's camera has no row, which clears the selection.
            this.SelectedTimelineItemViewModel = this.timelineItems.FirstOrDefault(camera => camera.Camera.Id == this.playbackService.SelectedCamera.Id);
        }

        private void SearchStatusUpdated(object sender, SearchStatusEventArgs e)
        {
            var foundItem = this.timelineItems.FirstOrDefault(c => c.CameraId == e.CameraId);
            if (foundItem != null)
            {
                // Any status other than Completed keeps the row in its searching state.
                foundItem.IsSearching = e.SearchStatus != SearchStatus.Completed;
                foundItem.SearchResult = e.SchedulerResult;

                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Picking a new date resets zoom to the full interval and leaves export mode.
        /// </summary>
        private void DateChanged(object sender, EventArgs e)
        {
            this.ZoomLevel = NoZoom;
            this.exportViewModel.IsExportModeEnabled = false;
        }

        private void OpenGoToTimeDialog()
        {
            this.viewService.ShowDialog<GoToTimeDialog>(this, this.gotoTimeDialogViewModel);
        }

        /// <summary>
        /// The command parameter must be a boxed ZoomAction; any value other than ZoomIn zooms out
        /// by halving.
        /// </summary>
        private void CalcZoomStep(object zoomAction)
        {
            if ((ZoomAction)zoomAction == ZoomAction.ZoomIn)
            {
                this.ZoomLevel = this.ZoomLevel * 2;
            }
            else
            {
                this.ZoomLevel = this.ZoomLevel / 2;
            }

            this.NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Moves the selection down one row, wrapping from the last row to the first; does nothing
        /// when no row is selected.
        /// </summary>
        private void SelectNext()
        {
            if (this.SelectedTimelineItemViewModel != null)
            {
                if (this.SelectedTimelineItemViewModel == this.timelineItems.Last())
                {
                    this.SelectedTimelineItemViewModel = this.timelineItems.First();
                    return;
                }

                var index = this.timelineItems.IndexOf(this.SelectedTimelineItemViewModel);
                this.SelectedTimelineItemViewModel = this.timelineItems[++index];
            }
        }

        /// <summary>
        /// Moves the selection up one row, wrapping from the first row to the last; does nothing
        /// when no row is selected.
        /// </summary>
        private void SelectPrevious()
        {
            if (this.SelectedTimelineItemViewModel != null)
            {
                if (this.SelectedTimelineItemViewModel == this.timelineItems.First())
                {
                    this.SelectedTimelineItemViewModel = this.timelineItems.Last();
                    return;
                }

                var index = this.timelineItems.IndexOf(this.SelectedTimelineItemViewModel);
                this.SelectedTimelineItemViewModel = this.timelineItems[--index];
            }
        }
    }
}
