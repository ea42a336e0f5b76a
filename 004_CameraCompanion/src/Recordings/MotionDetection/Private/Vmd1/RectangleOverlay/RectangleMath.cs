using System;
using System.Drawing;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay
{
  /// <summary>
  /// Various code for math related to GUI.
  /// </summary>
  internal static class RectangleMath
  {
    /// <summary>
    /// Camera coordinates span 0..9999 on both axes, whatever the image resolution.
    /// </summary>
    private const int CameraMaxValue = 9999;

    /// <summary>
    /// Returns the value within range.
    /// </summary>
    /// <param name="testValue">The value to test.</param>
    /// <param name="maxValue">The maximum possible value.</param>
    public static double GetValueWithinRange(double testValue, double maxValue)
    {
      // Clamps to 0..maxValue. When maxValue is below zero the result is maxValue, not 0.
      return Math.Min(Math.Max(0, testValue), maxValue);
    }

    /// <summary>
    /// Transforms the window from camera coordinate system to computer window coordinate system.
    /// </summary>
    /// <param name="window">The window.</param>
    /// <param name="totalHeight">The total height.</param>
    /// <param name="totalWidth">The total width.</param>
    public static System.Windows.Rect TransformToComputerWindowCoordinates(Rectangle window, double totalHeight, double totalWidth)
    {
      // Camera Left 4999.5 on a 640 wide view maps to 320.
      double x = ((double)window.Left / CameraMaxValue) * totalWidth;
      double y = ((double)window.Top / CameraMaxValue) * totalHeight;
      double width = ((double)window.Right - window.Left) / CameraMaxValue * totalWidth;
      double height = ((double)window.Bottom - window.Top) / CameraMaxValue * totalHeight;

      return new System.Windows.Rect(x, y, width, height);
    }

    /// <summary>
    /// Transforms the window from computer window coordinate system to camera coordinate system.
    /// </summary>
    /// <param name="x">X-coordinate of the rectangle.</param>
    /// <param name="y">Y-coordinate of the rectangle.</param>
    /// <param name="height">The height.</param>
    /// <param name="width">The width.</param>
    /// <param name="totalHeight">The total height.</param>
    /// <param name="totalWidth">The total width.</param>
    public static Rectangle TransformToCameraCoordinates(double x, double y, double height, double width, double totalWidth, double totalHeight)
    {
      // Casting to int truncates, so a round trip through screen coordinates can lose up to one
      // camera unit. On a 640 wide view, x = 320 gives 4999.
      int cameraX = (int)((x / totalWidth) * CameraMaxValue);
      int cameraY = (int)((y / totalHeight) * CameraMaxValue);
      int cameraWidth = (int)((width / totalWidth) * CameraMaxValue);
      int cameraHeight = (int)((height / totalHeight) * CameraMaxValue);

      return new Rectangle(cameraX, cameraY, cameraWidth, cameraHeight);
    }
  }
}
