using System;
using System.Windows;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// Turns points on the video element into pan and tilt angles (degrees), with the projection that
    /// <see cref="DewarpData"/> and <see cref="SoftwareDewarpService"/> use: a dewarped view is a
    /// rectilinear picture whose centre looks along pan/tilt, where a point half the element height
    /// from the centre lies <c>fieldOfView</c> (radians) off the centre direction.
    /// </summary>
    /// <remarks>
    /// Directions are worked out in the view's horizon frame (right, down, forward at pan 0, tilt 0;
    /// pan turns about "down", positive to the right; tilt is positive upwards). The mount gives where
    /// that frame lies in the lens frame (x right and y down in the fisheye image, z the optical axis),
    /// matching the rotations of <see cref="DewarpData"/>.
    /// </remarks>
    public static class DewarpPtzCalculator
    {
        /// <summary>
        /// Lens-frame axes of the horizon frame's right, down and forward, per mount.
        /// </summary>
        private static readonly double[][] WallMount = { new double[] { 1, 0, 0 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 } };
        private static readonly double[][] CeilingMount = { new double[] { 1, 0, 0 }, new double[] { 0, 0, 1 }, new double[] { 0, -1, 0 } };
        private static readonly double[][] DeskMount = { new double[] { -1, 0, 0 }, new double[] { 0, 0, -1 }, new double[] { 0, -1, 0 } };

        /// <summary>
        /// The pan and tilt that bring <paramref name="pointToCenterOn"/> of the current view to its centre.
        /// A touch pan moves pan and tilt each by the angle of its own offset, so dragging across the
        /// lens axis turns the view instead of flipping it.
        /// </summary>
        public static PanTilt CalculateCenterAngles(Point pointToCenterOn, PanTilt currentPanTilt, double width, double height, double fieldOfView, TiltOrientation tiltOrientation, bool isTouchPanEvent)
        {
            var offset = ScreenOffset(pointToCenterOn, width, height, fieldOfView);
            var panTilt = isTouchPanEvent
                ? new PanTilt(currentPanTilt.Pan + RadToDeg(Math.Atan(offset.X)), currentPanTilt.Tilt - RadToDeg(Math.Atan(offset.Y)))
                : ToPanTilt(ViewDirection(currentPanTilt, offset));

            return Limit(panTilt, tiltOrientation);
        }

        /// <summary>
        /// The pan and tilt of a point of the overview (the whole fisheye image filling the element's
        /// height). The lens is taken as equidistant with 180 degrees across the height.
        /// </summary>
        public static PanTilt CalculatePanTiltFromOverviewCoordinates(Point overviewPoint, double width, double height, TiltOrientation tiltOrientation)
        {
            var dx = overviewPoint.X - width / 2;
            var dy = overviewPoint.Y - height / 2;
            var theta = Math.Sqrt(dx * dx + dy * dy) / (height / 2) * (Math.PI / 2);
            var phi = Math.Atan2(dy, dx);
            var lens = new[] { Math.Sin(theta) * Math.Cos(phi), Math.Sin(theta) * Math.Sin(phi), Math.Cos(theta) };
            var mount = Mount(tiltOrientation);
            var horizon = new[] { Dot(mount[0], lens), Dot(mount[1], lens), Dot(mount[2], lens) };

            return Limit(ToPanTilt(horizon), tiltOrientation);
        }

        /// <summary>
        /// The direction under <paramref name="mousePosition"/> in the current view, to zoom around.
        /// Where the pointer is on no part of the lens picture, the zoom goes around the view centre.
        /// </summary>
        public static ZoomAngles CalculateZoomAngles(Point mousePosition, PanTilt currentPanTilt, double width, double height, double fieldOfView, TiltOrientation tiltOrientation)
        {
            var direction = ViewDirection(currentPanTilt, ScreenOffset(mousePosition, width, height, fieldOfView));
            if (Dot(Column(Mount(tiltOrientation), 2), direction) < 0)
            {
                return new ZoomAngles(currentPanTilt, new Point(width / 2, height / 2));
            }

            return new ZoomAngles(ToPanTilt(direction), mousePosition);
        }

        /// <summary>
        /// The view centre that shows the direction <paramref name="pointPanTilt"/> at
        /// <paramref name="mousePosition"/> with the given field of view.
        /// </summary>
        public static PanTilt CalculateExpectedCenter(PanTilt pointPanTilt, Point mousePosition, double width, double height, double fieldOfView, TiltOrientation tiltOrientation)
        {
            var offset = ScreenOffset(mousePosition, width, height, fieldOfView);
            var length = Math.Sqrt(offset.X * offset.X + offset.Y * offset.Y + 1);
            double right = offset.X / length, down = offset.Y / length, forward = 1 / length;
            var targetTilt = DegToRad(pointPanTilt.Tilt);

            // Tilting the view by t moves the point's "down" part to down*cos(t) - forward*sin(t),
            // which must equal -sin(targetTilt): r*cos(t + delta) = -sin(targetTilt).
            var r = Math.Sqrt(down * down + forward * forward);
            var delta = Math.Atan2(forward, down);
            var angle = Math.Acos(Math.Max(-1, Math.Min(1, -Math.Sin(targetTilt) / r)));
            var tilt = ClosestTilt(NormalizeRad(angle - delta), NormalizeRad(-angle - delta), targetTilt);

            // Then panning adds to the pan the point has in the tilted view.
            var tiltedForward = forward * Math.Cos(tilt) + down * Math.Sin(tilt);
            var pan = pointPanTilt.Pan - RadToDeg(Math.Atan2(right, tiltedForward));

            return Limit(new PanTilt(pan, RadToDeg(tilt)), tiltOrientation);
        }

        private static Vector ScreenOffset(Point point, double width, double height, double fieldOfView)
        {
            // Offsets in units where the view plane lies at distance 1.
            var scale = Math.Tan(fieldOfView) / (height / 2);
            return new Vector((point.X - width / 2) * scale, (point.Y - height / 2) * scale);
        }

        /// <summary>
        /// Horizon-frame direction of a view-plane offset in the view looking along <paramref name="panTilt"/>.
        /// </summary>
        private static double[] ViewDirection(PanTilt panTilt, Vector offset)
        {
            var length = Math.Sqrt(offset.X * offset.X + offset.Y * offset.Y + 1);
            double x = offset.X / length, y = offset.Y / length, z = 1 / length;

            var tilt = DegToRad(panTilt.Tilt);
            var tiltedY = y * Math.Cos(tilt) - z * Math.Sin(tilt);
            var tiltedZ = z * Math.Cos(tilt) + y * Math.Sin(tilt);

            var pan = DegToRad(panTilt.Pan);
            return new[] { x * Math.Cos(pan) + tiltedZ * Math.Sin(pan), tiltedY, tiltedZ * Math.Cos(pan) - x * Math.Sin(pan) };
        }

        private static PanTilt ToPanTilt(double[] direction)
        {
            var tilt = -Math.Asin(Math.Max(-1, Math.Min(1, direction[1])));
            return new PanTilt(RadToDeg(Math.Atan2(direction[0], direction[2])), RadToDeg(tilt));
        }

        /// <summary>
        /// Keeps the view centre on the half sphere the lens sees, with pan in (-180, 180].
        /// </summary>
        private static PanTilt Limit(PanTilt panTilt, TiltOrientation tiltOrientation)
        {
            var pan = panTilt.Pan % 360;
            pan = pan > 180 ? pan - 360 : pan <= -180 ? pan + 360 : pan;
            var tilt = Math.Max(-90, Math.Min(90, panTilt.Tilt));

            switch (tiltOrientation)
            {
                case TiltOrientation.Ceiling:
                    tilt = Math.Min(0, tilt);
                    break;
                case TiltOrientation.Desk:
                    tilt = Math.Max(0, tilt);
                    break;
                default:
                    pan = Math.Max(-90, Math.Min(90, pan));
                    break;
            }

            return new PanTilt(pan, tilt);
        }

        private static double ClosestTilt(double first, double second, double target)
        {
            bool firstValid = Math.Abs(first) <= Math.PI / 2, secondValid = Math.Abs(second) <= Math.PI / 2;
            if (firstValid != secondValid)
            {
                return firstValid ? first : second;
            }

            return Math.Abs(first - target) <= Math.Abs(second - target) ? first : second;
        }

        private static double[][] Mount(TiltOrientation tiltOrientation)
        {
            switch (tiltOrientation)
            {
                case TiltOrientation.Ceiling:
                    return CeilingMount;
                case TiltOrientation.Desk:
                    return DeskMount;
                default:
                    return WallMount;
            }
        }

        private static double[] Column(double[][] mount, int index) => new[] { mount[0][index], mount[1][index], mount[2][index] };

        private static double Dot(double[] first, double[] second) => first[0] * second[0] + first[1] * second[1] + first[2] * second[2];

        private static double NormalizeRad(double angle) => Math.Atan2(Math.Sin(angle), Math.Cos(angle));

        private static double DegToRad(double degree) => Math.PI * degree / 180.0;

        private static double RadToDeg(double angle) => angle * 180.0 / Math.PI;
    }
}
