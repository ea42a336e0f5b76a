/*
 * Zoom direction for the timeline, with ZoomIn as the zero default.
 */
namespace CameraCompanion.Recordings.Timeline.Private;

internal enum ZoomAction
{
    ZoomIn = 0,
    ZoomOut = 1
}
