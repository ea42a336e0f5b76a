using System.Windows;

namespace CameraCompanion.Recordings.Timeline.Private.Rendering;

/// <summary>
/// Where one clip is drawn in the timeline image, and what kind of recording it is.
/// </summary>
internal class RecordingGeometryData
{
    public RecordingGeometryData(RecordingCategory category, Rect rectangle)
    {
        Category = category;
        Rectangle = rectangle;
    }

    public RecordingCategory Category { get; }

    public Rect Rectangle { get; }
}
