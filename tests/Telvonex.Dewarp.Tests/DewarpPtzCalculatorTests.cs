using System;
using System.Windows;
using Xunit;

namespace Telvonex.Dewarp.Tests
{
    public class DewarpPtzCalculatorTests
    {
        private const double Width = 800;
        private const double Height = 600;
        private const double Precision = 6;

        [Fact]
        public void CenteringOnAClickTurnsTheViewByTheAngleOfThePoint()
        {
            // Half the height off the centre lies one field of view (here 45 degrees) away.
            var right = DewarpPtzCalculator.CalculateCenterAngles(new Point(Width / 2 + Height / 2, Height / 2), new PanTilt(0, 0), Width, Height, Math.PI / 4, TiltOrientation.Wall, false);
            var up = DewarpPtzCalculator.CalculateCenterAngles(new Point(Width / 2, 0), new PanTilt(0, 0), Width, Height, Math.PI / 4, TiltOrientation.Wall, false);

            Assert.Equal(45, right.Pan, Precision);
            Assert.Equal(0, right.Tilt, Precision);
            Assert.Equal(0, up.Pan, Precision);
            Assert.Equal(45, up.Tilt, Precision);
        }

        [Fact]
        public void TouchPanStopsAtTheHorizonOfACeilingCamera()
        {
            var panTilt = DewarpPtzCalculator.CalculateCenterAngles(new Point(Width / 2, 0), new PanTilt(20, -10), Width, Height, Math.PI / 4, TiltOrientation.Ceiling, true);

            Assert.Equal(20, panTilt.Pan, Precision);
            Assert.Equal(0, panTilt.Tilt, Precision);
        }

        [Fact]
        public void OverviewPointOfACeilingCameraGivesItsDirection()
        {
            // Equidistant 180 degree lens over the height: a quarter height above the centre is 45
            // degrees off the axis, which looks straight down.
            var panTilt = DewarpPtzCalculator.CalculatePanTiltFromOverviewCoordinates(new Point(Width / 2, Height / 4), Width, Height, TiltOrientation.Ceiling);

            Assert.Equal(0, panTilt.Pan, Precision);
            Assert.Equal(-45, panTilt.Tilt, Precision);
        }

        [Fact]
        public void ZoomKeepsThePointedDirectionUnderThePointer()
        {
            var mouse = new Point(620, 130);
            var zoom = DewarpPtzCalculator.CalculateZoomAngles(mouse, new PanTilt(30, -40), Width, Height, Math.PI / 4, TiltOrientation.Ceiling);

            var center = DewarpPtzCalculator.CalculateExpectedCenter(zoom.PanTilt, zoom.MousePoint, Width, Height, Math.PI / 6, TiltOrientation.Ceiling);
            var underPointer = DewarpPtzCalculator.CalculateZoomAngles(mouse, center, Width, Height, Math.PI / 6, TiltOrientation.Ceiling).PanTilt;

            Assert.Equal(mouse, zoom.MousePoint);
            Assert.Equal(zoom.PanTilt.Pan, underPointer.Pan, Precision);
            Assert.Equal(zoom.PanTilt.Tilt, underPointer.Tilt, Precision);
        }

        [Fact]
        public void ZoomOutsideTheLensPictureGoesAroundTheViewCentre()
        {
            // Pan 80 plus about 45 to the right points behind a wall camera.
            var zoom = DewarpPtzCalculator.CalculateZoomAngles(new Point(Width, Height / 2), new PanTilt(80, 0), Width, Height, Math.PI / 4, TiltOrientation.Wall);

            Assert.Equal(new PanTilt(80, 0), zoom.PanTilt);
            Assert.Equal(new Point(Width / 2, Height / 2), zoom.MousePoint);
        }
    }
}
