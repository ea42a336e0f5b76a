using System;
using System.Windows.Media;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Export;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.Recordings.Timeline.Private
{
    /// <summary>
    /// One camera row on the timeline; selecting it tells the export which camera is chosen.
    /// </summary>
    internal class TimelineControlItemViewModel : ViewModelBase, ITimelineControlItemViewModel
    {
        public TimelineControlItemViewModel(Camera camera, Brush timelineBrush, bool isVisible, IExportViewModel exportViewModel)
        {
            Camera = camera;
            TimelineBrush = timelineBrush;
            IsVisible = isVisible;
            ExportViewModel = exportViewModel;
        }

        public event EventHandler<EventArgs> ExportStateChanged;

        public IExportViewModel ExportViewModel { get; }

        public Camera Camera
        {
            get { return Get<Camera>(); }
            set { Set(value); OnPropertyChanged(nameof(CameraName)); }
        }

        public CameraId CameraId => Camera.Id;

        public string CameraName => Camera.Name;

        public bool IsExporting
        {
            get { return Get<bool>(); }
            set
            {
                if (IsExporting == value) return;
                Set(value);
                ExportStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Brush TimelineBrush
        {
            get { return Get<Brush>(); }
            set { Set(value); }
        }

        public bool IsSearching
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsHovered
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set
            {
                if (IsSelected == value) return;
                Set(value);
                if (value)
                {
                    ExportViewModel.SelectedExportItemChanged(this);
                }
            }
        }

        public bool IsVisible
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public SchedulerResult SearchResult
        {
            get { return Get<SchedulerResult>(); }
            set { Set(value); }
        }
    }
}
