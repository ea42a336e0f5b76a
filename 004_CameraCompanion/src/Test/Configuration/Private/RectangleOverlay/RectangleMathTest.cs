/*
 * NUnit tests for RectangleMath clamping and for its coordinate mappings. One mapping runs between
 * canvas units and the 0 to 9999 camera grid. The other runs between canvas units and the VMD Lite
 * range, where -1 maps to the left or top canvas edge. Each test uses a 720 by 576 canvas and
 * checks results exactly, within a tolerance of 1, or after rounding to whole numbers.
 */
namespace CameraCompanion.Test.Configuration.Private.RectangleOverlay
{
    using System;
    using System.Windows;

    using CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay;
    using NUnit.Framework;

    [TestFixture]
    public class RectangleMathTest
    {
        [Test]
        public void GetValueWithinRangeTest()
        {
            // The variables are reused across cases. A testValue of 15 against a maximum of 10,
            // and then 5, returns the maximum. A value of -5 returns 0, and 2 is returned
            // unchanged.
            double minValue = 0;
            double testValue = 15;
            double maxValue = 10;

            // Value in access to max
            double result = RectangleMath.GetValueWithinRange(testValue, maxValue);

            Assert.AreEqual(maxValue, result);

            // Max value test case
            maxValue = 5;
            result = RectangleMath.GetValueWithinRange(testValue, maxValue);
            Assert.AreEqual(maxValue, result);

            // Min value test case
            testValue = -5;
            result = RectangleMath.GetValueWithinRange(testValue, maxValue);
            Assert.AreEqual(minValue, result);

            // Normal value test case
            testValue = 2;
            result = RectangleMath.GetValueWithinRange(testValue, maxValue);
            Assert.AreEqual(testValue, result);
        }

        [Test]
        public void TransformToDeviceCoordinatesTest()
        {
            var x = 5.0;
            var y = 6.0;
            var height = 7.0;
            var supportedHeight = 121;
            var width = 8.0;
            var totalWidth = 720.0;
            var totalHeight = 576.0;
            var supportedX = 69;
            var supportedY = 104;
            var supportedWidth = 111;

            // Arguments go height before width and totalWidth before totalHeight. Each result is
            // truncated to int: 5/720*9999≈69.44 gives 69, 6/576*9999≈104.16 gives 104,
            // 8/720*9999≈111.1 gives 111, and 7/576*9999≈121.52 gives 121.
            System.Drawing.Rectangle result = RectangleMath.TransformToCameraCoordinates(x, y, height, width, totalWidth, totalHeight);

            Assert.AreEqual(supportedX, result.Left);
            Assert.AreEqual(supportedY, result.Top);
            Assert.AreEqual(supportedWidth, result.Width);
            Assert.AreEqual(supportedHeight, result.Height);
        }

        [Test]
        public void TransformToWindowCoordinatesTest()
        {
            var left = 69;
            var top = 103;
            var right = 180;
            var bottom = 110;
            // The Rectangle constructor takes width and height, so this rectangle is 180 wide and
            // 110 high, with Right 249 and Bottom 213.
            var rectangle = new System.Drawing.Rectangle(left, top, right, bottom);
            var totalHeight = 576.0;
            var totalWidth = 720.0;

            var result = RectangleMath.TransformToComputerWindowCoordinates(rectangle, totalHeight, totalWidth);

            // Worked through the method: 69/9999*720≈4.97, 103/9999*576≈5.93, 180/9999*720≈12.96
            // and 110/9999*576≈6.34. Each is within 1 of its expected value.
            Assert.AreEqual(5, result.Left, 1, "Left border not equal.");
            Assert.AreEqual(6, result.Top, 1, "Top border not equal.");
            Assert.AreEqual(13, result.Width, 1, "Width border not equal.");
            Assert.AreEqual(6, result.Height, 1, "Height border not equal.");
        }

        [Test]
        public void TransformToCameraCoordinatesForVmdLiteTest()
        {
            var expectedLeft = Math.Round(-0.6400558214);
            var expectedTop = Math.Round(-0.5556947698);
            var expectedWidth = Math.Round(0.0111111111);
            var expectedHeight = Math.Round(0.0019290123);
            var rectangle = new Rect(100, 100, 20, 10);
            var totalHeight = 576.0;
            var totalWidth = 720.0;

            // With half-sizes of 360 and 288, the method returns X 100/360-1≈-0.72, Y
            // 100/288-1≈-0.65, width≈0.056 and height≈0.035. Only rounded values are compared, and
            // both sides give -1, -1, 0 and 0.
            Rect result = RectangleMath.TransformToCameraCoordinatesForVmdLite(rectangle, totalWidth, totalHeight);

            Assert.AreEqual(expectedLeft, Math.Round(result.X), "Left border not equal.");
            Assert.AreEqual(expectedTop, Math.Round(result.Y), "Top border not equal.");
            Assert.AreEqual(expectedWidth, Math.Round(result.Width), "Width border not equal.");
            Assert.AreEqual(expectedHeight, Math.Round(result.Height), "Height border not equal.");
        }

        [Test]
        public void TransformToComputerWindowCoordinatesForVmdLiteTest()
        {
            var expectedLeft = 228;
            var expectedTop = 236;
            var expectedWidth = 4;
            var expectedHeight = 3;
            var rectangle = new Rect(-0.36777, -0.1798, 0.01111111, 0.01111111);
            var totalHeight = 576.0;
            var totalWidth = 720.0;

            // Worked through the method: (-0.36777+1)*360≈227.6, (-0.1798+1)*288≈236.2,
            // 0.0111*360≈4.0 and 0.0111*288≈3.2. Each is within 1 of its expected value.
            var result = RectangleMath.TransformToComputerWindowCoordinatesForVmdLite(rectangle, totalWidth, totalHeight);

            Assert.AreEqual(expectedLeft, result.X, 1, "Left border not equal.");
            Assert.AreEqual(expectedTop, result.Y, 1, "Top border not equal.");
            Assert.AreEqual(expectedWidth, result.Width, 1, "Width border not equal.");
            Assert.AreEqual(expectedHeight, result.Height, 1, "Height border not equal.");
        }
    }
}
