using System.Windows;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// The direction to zoom around and the point on screen where it shall stay.
    /// </summary>
    public class ZoomAngles
    {
        public ZoomAngles(PanTilt panTilt, Point mousePoint)
        {
            PanTilt = panTilt;
            MousePoint = mousePoint;
        }

        public PanTilt PanTilt { get; }

        public Point MousePoint { get; }
    }
}
