namespace CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay
{
    using System;
    using System.Windows;

    /// <summary>
    /// This overlay is built for handling details of the camera's implementation of rectangle overlay.
    /// Herein transformations of coordinates follow camera coordinates system:  top left corner is [0, 0], bottom right is [9999, 9999]
    /// Coordinates system of WPF control (Canvas) is different. Canvas has its own coordinate system, hence transformation between canvases is required.
    /// </summary>
    internal static class RectangleMath
    {
        /// <summary>
        /// Inverts coordinates of axis.
        /// </summary>
        public const int InvertCoordinatesValue = -1;

        private const int ShiftCoordinatesValue = 1;
        private const int CameraMaxValue = 9999;
        private const int NormalizedMaxValue = 2;

        /// <summary>
        /// Clamps to [0, maxValue]; a negative maxValue returns maxValue, because Min is applied
        /// last.
        /// </summary>
        public static double GetValueWithinRange(double testValue, double maxValue)
        {
            return Math.Min(Math.Max(0, testValue), maxValue);
        }

        /// <summary>
        /// Transforms coordinates of main canvas into coordinate system of WPF window.
        /// </summary>
        /// <param name="window">Camera coordinates in system of main canvas.</param>
        /// <param name="totalHeight">Total height of canvas.</param>
        /// <param name="totalWidth">Total width of canvas.</param>
        /// <returns>Coordinates of main window in WPF window coordinates.</returns>
        public static Rect TransformToComputerWindowCoordinates(System.Drawing.Rectangle window, double totalHeight, double totalWidth)
        {
            // Camera range 0-9999 is scaled to canvas pixels: Left 69 on a 720-wide canvas gives
            // 69 / 9999 * 720 ≈ 4.97.
            var mainCanvasLeft = (window.Left / (double)CameraMaxValue) * totalWidth;
            var mainCanvasTop = (window.Top / (double)CameraMaxValue) * totalHeight;
            // Width and height come from Right - Left and Bottom - Top, which
            // System.Drawing.Rectangle computes from its stored width and height.
            var mainCanvasWidth = ((window.Right - (double)window.Left) / CameraMaxValue) * totalWidth;
            var mainCanvasHeight = ((window.Bottom - (double)window.Top) / CameraMaxValue) * totalHeight;
            return new Rect(mainCanvasLeft, mainCanvasTop, mainCanvasWidth, mainCanvasHeight);
        }

        /// <summary>
        /// Transforms coordinates of main canvas into coordinate system of Camera (9999 x 9999 system)
        /// </summary>
        /// <param name="x">X-Coordinate of selected window's top left corder.</param>
        /// <param name="y">Y-Coordinate of selected window's top left corder.</param>
        /// <param name="height">Height of window.</param>
        /// <param name="width">Width of window.</param>
        /// <param name="totalHeight">Total height of canvas.</param>
        /// <param name="totalWidth">Total width of canvas.</param>
        /// <returns>List of coordinates of main window in Camera coordinates.</returns>
        public static System.Drawing.Rectangle TransformToCameraCoordinates(double x, double y, double height, double width, double totalWidth, double totalHeight)
        {
            // The int casts truncate, so a round trip can lose up to one camera unit: x 5 of 720
            // gives 69.4, stored as 69.
            var supportedLeft = (int)((x / totalWidth) * CameraMaxValue);
            var supportedTop = (int)((y / totalHeight) * CameraMaxValue);
            var supportedWidth = (int)((width / totalWidth) * CameraMaxValue);
            var supportedHeight = (int)((height / totalHeight) * CameraMaxValue);

            return new System.Drawing.Rectangle(supportedLeft, supportedTop, supportedWidth, supportedHeight);
        }

        /// <summary>
        /// Transforms coordinates of main canvas into coordinate system of WPF window for VMD Lite.
        /// </summary>
        /// <param name="window">VMD Lite coordinates in system of main canvas.</param>
        /// <param name="totalWidth">Total width of canvas.</param>
        /// <param name="totalHeight">Total height of canvas.</param>
        /// <returns>Coordinates of main window in WPF window coordinates.</returns>
        public static Rect TransformToComputerWindowCoordinatesForVmdLite(Rect window, double totalWidth, double totalHeight)
        {
            // VMD Lite uses a -1 to 1 range, 2 units wide, so half the canvas size is one unit;
            // adding 1 moves the origin from the centre to the top left.
            var widthMiddle = totalWidth / NormalizedMaxValue;
            var heightMiddle = totalHeight / NormalizedMaxValue;

            // X -0.36777 on a 720 canvas gives (0.63223) * 360 ≈ 227.6.
            var mainCanvasLeft = (window.X + ShiftCoordinatesValue) * widthMiddle;
            var mainCanvasTop = (window.Y + ShiftCoordinatesValue) * heightMiddle;
            var mainCanvasWidth = window.Width * widthMiddle;
            var mainCanvasHeight = window.Height * heightMiddle;
            return new Rect(mainCanvasLeft, mainCanvasTop, mainCanvasWidth, mainCanvasHeight);
        }

        /// <summary>
        /// Transforms coordinates of main canvas into coordinate system of VMD Lite.
        /// </summary>
        /// <param name="window">Window coordinates in system of main canvas.</param>
        /// <param name="totalWidth">Total width of canvas.</param>
        /// <param name="totalHeight">Total height of canvas.</param>
        /// <returns>List of coordinates of main window in VMD Lite coordinates.</returns>
        public static Rect TransformToCameraCoordinatesForVmdLite(Rect window, double totalWidth, double totalHeight)
        {
            var widthMiddle = totalWidth / NormalizedMaxValue;
            var heightMiddle = totalHeight / NormalizedMaxValue;

            // The inverse of the method above: x 100 on a 720 canvas gives 100 / 360 - 1 ≈ -0.72.
            var supportedLeft = window.X / widthMiddle - ShiftCoordinatesValue;
            var supportedTop = window.Y / heightMiddle - ShiftCoordinatesValue;
            var supportedWidth = window.Width / widthMiddle;
            var supportedHeight = window.Height / heightMiddle;

            return new Rect(supportedLeft, supportedTop, supportedWidth, supportedHeight);
        }
    }
}
