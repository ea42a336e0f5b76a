/*
 * Accepts reported timeline widths and exposes a CameraTimelineChanged event.
 */
using System;

namespace CameraCompanion.Recordings.Timeline.Private;

internal interface ITimelineImageService
{
    event EventHandler<CameraTimelineChangedEventArgs> CameraTimelineChanged;

    void ReportNewTimelineWidth(double timelineWidth);
}
