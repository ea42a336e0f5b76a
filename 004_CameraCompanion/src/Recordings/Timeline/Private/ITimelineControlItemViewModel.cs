/*
 * Represents one camera's row on the timeline and can also act as an export item. It carries the
 * camera id, a timeline brush, hover, selection, visibility and searching flags, and the latest
 * scheduler search result.
 */
using System.Windows.Media;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Export;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.Recordings.Timeline.Private;

internal interface ITimelineControlItemViewModel : IViewModelBase, IExportItem
{
    IExportViewModel ExportViewModel { get; }

    CameraId CameraId { get; }

    Brush TimelineBrush { get; set; }

    bool IsSearching { get; set; }

    bool IsHovered { get; set; }

    bool IsSelected { get; set; }

    bool IsVisible { get; set; }

    SchedulerResult SearchResult { get; set; }
}
