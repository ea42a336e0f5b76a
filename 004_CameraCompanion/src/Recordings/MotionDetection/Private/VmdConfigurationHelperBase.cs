/*
 * Shared defaults for motion-detection configuration helpers: a zero rotation and default
 * detection areas given as points inset to ±0.97 around the origin, in both System.Drawing and WPF
 * point types.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal abstract class VmdConfigurationHelperBase
    {
        public const int DefaultRotation = 0;

        /// <summary>
        /// Four corners of the inset square in PointF, in the same order as DefaultDetectionArea.
        /// </summary>
        protected static readonly IEnumerable<PointF> DefaultDetectionAreaFloat = new List<PointF>
        {
            new PointF(0.97f, 0.97f),
            new PointF(0.97f, -0.97f),
            new PointF(-0.97f, -0.97f),
            new PointF(-0.97f, 0.97f),
        };

        protected static readonly IEnumerable<System.Windows.Point> DefaultDetectionArea = new List<System.Windows.Point>
        {
            new System.Windows.Point(0.97, 0.97),
            new System.Windows.Point(0.97, -0.97),
            new System.Windows.Point(-0.97, -0.97),
            new System.Windows.Point(-0.97, 0.97),
        };

        /// <summary>
        /// Only two opposite corners, (-0.97, 0.97) and (0.97, -0.97), spanning the same square as
        /// the four-point areas.
        /// </summary>
        protected static readonly IEnumerable<System.Windows.Point> DefaultVmdLiteDetectionArea = new List<System.Windows.Point>
        {
            new System.Windows.Point(-0.97, 0.97),
            new System.Windows.Point(0.97, -0.97),
        };
    }
}
