/*
 * Produces a timeline Brush asynchronously from recording clips, a time interval and an integer
 * timeline width.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Timeline.Private.Rendering;

internal interface ITimelineRenderer
{
    Task<Brush> RenderTimelineAsync(IList<RecordingClip> recordings, DateTimeInterval interval, int timelineWidth);
}
