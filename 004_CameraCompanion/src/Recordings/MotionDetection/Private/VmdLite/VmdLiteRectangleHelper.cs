/*
 * Converts VMD Lite areas, stored as two corner points, to WPF Rects and back, flipping the sign
 * of y in each direction. Reading goes through GetVmdLiteAreaAsRect. Writing goes through
 * ConvertRectToPoints after RectangleMath maps the overlay rectangle using the overlay's width and
 * height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Axis.Core.Contracts;
using CameraCompanion.Recordings.MotionDetection.Private.VmdLite.RectangleOverlay;
using CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay;

namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite
{
    internal static class VmdLiteRectangleHelper
    {
        /// <summary>
        /// Transform from VMD lite area to Rect with help method
        /// </summary>
        /// <param name="excludeAreas"> The Vmd Lite Exclude Area</param>
        /// <returns>Rect</returns>
        public static Rect GetVmdLiteExcludeAreaAsRect(IEnumerable<IEnumerable<Point>> excludeAreas)
        {
            // Only the first exclude area is shown. A missing or empty one maps to Rect.Empty,
            // which the view model reads as no exclude area.
            var excludeArea = excludeAreas.FirstOrDefault();

            if (excludeArea == null || excludeArea.IsEmpty())
            {
                return Rect.Empty;
            }

            return GetVmdLiteAreaAsRect(excludeArea);
        }
        public static VmdLiteConfiguration AddRectOverlayViewModeltoVmdLiteConfiguration(VmdLiteConfiguration vmdLiteConfiguration, IRectOverlayControlViewModel vm)
        {
            // Both rectangles are mapped with the overlay's width and height. A hidden exclude
            // rectangle is still converted but is dropped just below.
            var includeArea = ConvertRectToPoints(vm.IncludeAreaViewModel.Rectangle, vm.Width, vm.Height);
            var excludeArea = ConvertRectToPoints(vm.ExcludeAreaViewModel.Rectangle, vm.Width, vm.Height);

            var includedExcludeArea = !vm.ExcludeAreaViewModel.RectangleIsVisible
                ? Enumerable.Empty<IEnumerable<Point>>()
                : new List<IEnumerable<Point>> { excludeArea };

            // Only the areas come from the overlay. The filter settings and video source index are
            // copied unchanged from the given configuration.
            return new VmdLiteConfiguration(
                includeArea,
                includedExcludeArea,
                vmdLiteConfiguration.ShortLivedObjectsTime,
                vmdLiteConfiguration.SmallObjectsHeight,
                vmdLiteConfiguration.SmallObjectsWidth,
                vmdLiteConfiguration.ShortLivedObjectsFilterEnabled,
                vmdLiteConfiguration.SmallObjectsFilterEnabled,
                vmdLiteConfiguration.VideoSourceIndex);
        }

        /// <summary>
        /// Transform the Vmd Lite Area to a rectangle with the help of methods
        /// It also changes the y sign, which necessary for drawing the converted rectangle
        /// </summary>
        /// <param name="coordinates"> the points that form the coordinates of the given line</param>
        /// <returns>Rect</returns>
        public static Rect GetVmdLiteAreaAsRect(IEnumerable<Point> coordinates)
        {
            // Exactly two points are required. For (-0.5, 0.5) and (0.5, -0.5), the top-left point
            // is (-0.5, 0.5), which gives Rect(-0.5, -0.5, 1, 1).
            Parameter.Requires(coordinates.Count() == 2);

            var topLeft = GetTopLeftAreaPoint(coordinates);

            return new Rect(topLeft.X, topLeft.Y * -1, GetWidthOfArea(coordinates), GetHeightOfArea(coordinates));
        }

        private static IEnumerable<Point> ConvertRectToPoints(Rect rectangle, double width, double height)
        {
            var transformedRectangle = RectangleMath.TransformToCameraCoordinatesForVmdLite(rectangle, width, height);
            
            // Returns the top-left and bottom-right corners with y negated. A transformed Rect
            // from (-0.5, -0.5) to (0.5, 0.5) becomes (-0.5, 0.5) and (0.5, -0.5), which
            // GetVmdLiteAreaAsRect turns back into the same Rect.
            return new List<Point>
            {
                new Point(transformedRectangle.Left, transformedRectangle.Top * -1),
                new Point(transformedRectangle.Right, transformedRectangle.Bottom * -1)
            };
        }

        private static Point GetTopLeftAreaPoint(IEnumerable<Point> coordinates)
        {
            var pointOne = coordinates.First();
            var pointTwo = coordinates.Last();

            // The point is chosen by x alone, and its y comes with it. When both x values are
            // equal, the second point wins.
            return pointOne.X < pointTwo.X ? pointOne : pointTwo;
        }

        private static double GetWidthOfArea(IEnumerable<Point> coordinates)
        {
            var pointOne = coordinates.First();
            var pointTwo = coordinates.Last();

            // Absolute differences keep width and height non-negative whatever order the corners
            // are stored in, which Rect requires.
            return Math.Abs(pointOne.X - pointTwo.X);
        }

        private static double GetHeightOfArea(IEnumerable<Point> coordinates)
        {
            var pointOne = coordinates.First();
            var pointTwo = coordinates.Last();

            return Math.Abs(pointOne.Y - pointTwo.Y);
        }
    }
}
