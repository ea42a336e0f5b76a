using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Timeline.Private.Rendering;

/// <summary>
/// Runs the rendering off the calling thread; without a width to draw on there is no image.
/// </summary>
internal class TimelineRenderer : ITimelineRenderer
{
    private readonly IImageJobProcessor imageJobProcessor;

    public TimelineRenderer(IImageJobProcessor imageJobProcessor)
    {
        this.imageJobProcessor = imageJobProcessor;
    }

    public Task<Brush> RenderTimelineAsync(IList<RecordingClip> recordings, DateTimeInterval interval, int timelineWidth)
    {
        if (timelineWidth <= 0)
        {
            return Task.FromResult<Brush>(null);
        }

        return Task.Run(() => imageJobProcessor.RenderBrushAsync(recordings, interval, timelineWidth));
    }
}
