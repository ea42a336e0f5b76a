using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Timeline.Private.Rendering;

/// <summary>
/// Maps each clip's time span inside the interval to a full-height rectangle; a clip shorter than
/// a pixel is still drawn one pixel wide so it stays visible.
/// </summary>
internal class GeometryCalculator : IGeometryCalculator
{
    private const double MinimumWidth = 1.0;

    public IEnumerable<RecordingGeometryData> CalculateGeometryData(IList<RecordingClip> recordings, DateTimeInterval interval,
        double imageWidth, double imageHeight)
    {
        double pixelsPerTick = imageWidth / interval.Duration.Ticks;

        return recordings
            .Where(clip => clip.ClipStopTime > interval.Start && clip.ClipStartTime < interval.End)
            .Select(clip =>
            {
                var start = clip.ClipStartTime < interval.Start ? interval.Start : clip.ClipStartTime;
                var stop = clip.ClipStopTime > interval.End ? interval.End : clip.ClipStopTime;
                double left = (start - interval.Start).Ticks * pixelsPerTick;
                double width = Math.Max(MinimumWidth, (stop - start).Ticks * pixelsPerTick);
                return new RecordingGeometryData(clip.RecordingCategory, new Rect(left, 0, width, imageHeight));
            })
            .ToList();
    }
}
