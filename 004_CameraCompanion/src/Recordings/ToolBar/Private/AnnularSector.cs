/*
 * Draws a ring segment between two angles and two radii. The ring is centred on the bottom middle
 * of the element, so the upper half of the outer circle fills the measured size. Angles are in
 * degrees, with 0 pointing straight up and values growing clockwise. DefiningGeometry orders and
 * wraps the angles and computes four corner points with GetPoint. It then joins them with two
 * straight edges and two arcs into one closed figure. Changing either angle invalidates the visual
 * so the geometry is built again.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CameraCompanion.Recordings.ToolBar.Private
{
    internal class AnnularSector : Shape
    {
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(AnnularSector),
                new PropertyMetadata(OnAnglesChanged));
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(AnnularSector),
                new PropertyMetadata(OnAnglesChanged));
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public static readonly DependencyProperty OuterRadiusProperty =
            DependencyProperty.Register("OuterRadius", typeof(double), typeof(AnnularSector));
        public double OuterRadius
        {
            get { return (double)GetValue(OuterRadiusProperty); }
            set { SetValue(OuterRadiusProperty, value); }
        }


        public static readonly DependencyProperty InnerRadiusProperty =
            DependencyProperty.Register("InnerRadius", typeof(double), typeof(AnnularSector));
        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // Switch order if startAngle is larger than endAngle
                var actualStartAngle = Math.Min(StartAngle, EndAngle);
                var actualEndAngle = Math.Max(StartAngle, EndAngle);

                // Make sure the angles are in range 0 - 360
                actualStartAngle = (actualStartAngle + 360) % 360;
                // Adding 360 before the modulo wraps any angle of -360 or more into the range 0 to
                // below 360, so -90 becomes 270 and 450 becomes 90.
                actualEndAngle = (actualEndAngle + 360) % 360;

                // For a width of 200 and a height of 100, the origin is (100, 100).
                Point origin = new Point(ActualWidth / 2, ActualHeight);
                // Example with StartAngle -45, EndAngle 45, InnerRadius 60, OuterRadius 100 and
                // that origin. The start angle becomes 315, giving innerTop (57.6, 57.6), outerTop
                // (29.3, 29.3), innerBottom (142.4, 57.6) and outerBottom (170.7, 29.3).
                var innerTop = GetPoint(origin, actualStartAngle, InnerRadius);
                var outerTop = GetPoint(origin, actualStartAngle, OuterRadius);
                var innerBottom = GetPoint(origin, actualEndAngle, InnerRadius);
                var outerBottom = GetPoint(origin, actualEndAngle, OuterRadius);
                // The path runs out along the start edge, sweeps clockwise on the outer circle to
                // the end angle, and comes back in along the end edge. It then returns
                // counterclockwise on the inner circle to innerTop, where the closed figure began.
                var segments = new PathSegment[]
                                   {
                                       new LineSegment(outerTop, true),
                                       new ArcSegment(outerBottom, OuterCircleSize, 0, IsLargeArc,
                                           SweepDirection.Clockwise, true),
                                       new LineSegment(innerBottom, true),
                                       new ArcSegment(innerTop, InnerCircleSize, 0, IsLargeArc,
                                           SweepDirection.Counterclockwise, true),

                                   };
                var figure = new PathFigure(innerTop, segments, true);
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(figure);
                return pathGeometry;
            }
        }

        /// <summary>
        /// ArcSegment takes this size as its x and y radii, so equal values give a circular arc.
        /// </summary>
        private Size OuterCircleSize
        {
            get { return new Size(OuterRadius, OuterRadius); }
        }

        private Size InnerCircleSize
        {
            get { return new Size(InnerRadius, InnerRadius); }
        }

        /// <summary>
        /// Chooses which of the two possible arcs between the endpoints is drawn. A span from 0 to
        /// 270 gives 270 and the large arc, while -45 to 45 gives 90 and the small one.
        /// </summary>
        private bool IsLargeArc
        {
            get { return Math.Abs(EndAngle - StartAngle) % 360 > 180; }
        }

        /// <summary>
        /// Asks for twice the outer radius in width and one radius in height, the space of the
        /// outer circle's upper half, whatever the constraint.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(OuterRadius*2, OuterRadius);
        }

        /// <summary>
        /// InvalidateVisual forces a new render, which reads DefiningGeometry again with the new
        /// angles.
        /// </summary>
        private static void OnAnglesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnularSector s = (AnnularSector)d;
            s.InvalidateVisual();
        }

        // Calculate the coordinates for a point on a circle for a given angle
        private static Point GetPoint(Point origin, double angle, double radius)
        {
            // Subtracting 90 makes 0 degrees point up. At 0 the point is (0, -radius), which is
            // above the origin because screen y grows downward. At 90 the point is (radius, 0), to
            // the right.
            double x = radius * Math.Cos(AngleToRadians(angle - 90));
            double y = radius * Math.Sin(AngleToRadians(angle - 90));
            Point p = new Point(x, y);

            p.Offset(origin.X, origin.Y);
            return p;
        }

        private static double AngleToRadians(double angle)
        {
            return (angle * Math.PI / 180.0);
        }
    }
}
