/*
 * Contract for the recordings workspace. It extends IWorkspace and exposes each child view model
 * as a read-only property (date picker, playback, camera selection, timeline, toolbar, volume
 * indicator, position and export), so a view can bind to its parts.
 */
namespace CameraCompanion.Recordings.Private
{
    using CameraCompanion.ApplicationWindow.Workspace;
    using CameraCompanion.Media.Audio.Volume;
    using CameraCompanion.Recordings.Export;
    using CameraCompanion.Recordings.Thumbnails;
    using CameraCompanion.Recordings.Timeline;
    using CameraCompanion.Recordings.ToolBar;

    internal interface IRecordingsControlViewModel : IWorkspace
    {
        IDatePickerControlViewModel DatePickerControlViewModel { get; }

        IMainPlaybackControlViewModel PlaybackControlViewModel { get; }

        ICameraSelectionControlViewModel CameraSelectionControlViewModel { get; }

        ITimelineControlViewModel TimelineControlViewModel { get; }

        IPlaybackToolBarViewModel PlaybackToolBarViewModel { get; }

        IPlaybackVolumeIndicatorViewModel VolumeIndicatorControlViewModel { get; }

        IPlaybackPositionViewModel PlaybackPositionViewModel { get; }

        IExportViewModel ExportViewModel { get; }
        
    }
}
