/*
 * Converts point sequences between System.Drawing.PointF and WPF Point lazily through Select.
 * Converting to PointF narrows each double coordinate to float, which can lose precision.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
  internal static class PointConversionExtensions
  {
    public static IEnumerable<Point> ToPoint(this IEnumerable<PointF> source)
    {
      return source.Select(p => new Point(p.X, p.Y));
    }

    public static IEnumerable<PointF> ToPointF(this IEnumerable<Point> source)
    {
      return source.Select(p => new PointF((float)p.X, (float)p.Y));
    }
  }
}
