/*
 * Maps recording clips within a time interval onto geometry data for an image of the given width
 * and height.
 */
using System.Collections.Generic;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Timeline.Private.Rendering;

internal interface IGeometryCalculator
{
    IEnumerable<RecordingGeometryData> CalculateGeometryData(IList<RecordingClip> recordings, DateTimeInterval interval,
        double imageWidth, double imageHeight);
}
