/*
 * Renders recording clips over a time interval into a Brush asynchronously, sized by an integer
 * timeline width.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Timeline.Private.Rendering;

internal interface IImageJobProcessor
{
    Task<Brush> RenderBrushAsync(IList<RecordingClip> recordings, DateTimeInterval interval, int timelineWidth);
}
