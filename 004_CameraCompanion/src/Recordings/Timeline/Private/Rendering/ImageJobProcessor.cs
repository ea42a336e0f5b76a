using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Timeline.Private.Rendering;

/// <summary>
/// Draws the clips as rectangles, one colour per recording category, into a frozen brush whose
/// view box is the timeline width by the image height.
/// </summary>
internal class ImageJobProcessor : IImageJobProcessor
{
    internal const double ImageHeight = 20;

    private static readonly Brush ContinuousBrush = Frozen(new SolidColorBrush(Color.FromRgb(0x4C, 0x8E, 0xD9)));
    private static readonly Brush MotionBrush = Frozen(new SolidColorBrush(Color.FromRgb(0xE0, 0x8A, 0x2E)));
    private static readonly Brush OtherBrush = Frozen(new SolidColorBrush(Color.FromRgb(0x9E, 0x9E, 0x9E)));

    private readonly IGeometryCalculator geometryCalculator;

    public ImageJobProcessor(IGeometryCalculator geometryCalculator)
    {
        this.geometryCalculator = geometryCalculator;
    }

    public Task<Brush> RenderBrushAsync(IList<RecordingClip> recordings, DateTimeInterval interval, int timelineWidth)
    {
        var drawing = new DrawingGroup();
        using (var context = drawing.Open())
        {
            // A transparent frame keeps the drawing's bounds at the whole image, also when the
            // clips cover only part of it.
            context.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, timelineWidth, ImageHeight));
            foreach (var data in geometryCalculator.CalculateGeometryData(recordings, interval, timelineWidth, ImageHeight))
            {
                context.DrawRectangle(GetBrush(data.Category), null, data.Rectangle);
            }
        }

        var brush = new DrawingBrush(drawing)
        {
            Stretch = Stretch.None,
            Viewbox = new Rect(0, 0, timelineWidth, ImageHeight),
            ViewboxUnits = BrushMappingMode.Absolute,
        };
        return Task.FromResult(Frozen(brush));
    }

    private static Brush GetBrush(RecordingCategory category)
    {
        switch (category)
        {
            case RecordingCategory.Continuous:
                return ContinuousBrush;
            case RecordingCategory.Motion:
                return MotionBrush;
            default:
                return OtherBrush;
        }
    }

    private static Brush Frozen(Brush brush)
    {
        brush.Freeze();
        return brush;
    }
}
