/*
 * Defines a rectangle overlay view model with settable position, size and visibility, a read-only
 * Geometry, and a Scale method that takes separate width and height factors.
 */
using System.Windows;
using System.Windows.Media;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay
{
    internal interface IRectangleControlViewModel : IViewModelBase
    {
        double Height { get; set; }
        double Width { get; set; }
        double Top { get; set; }
        double Left { get; set; }
        Geometry Geometry { get; }
        Visibility RectangleVisibility { get; set; }

        void Scale(double widthScale, double heightScale);
    }
}
