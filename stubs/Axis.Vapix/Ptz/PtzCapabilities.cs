// Stand-in for the maker's Axis.Vapix PTZ API: what a video source can do mechanically.
namespace Axis.Vapix.Ptz
{
    public class PtzCapabilities
    {
        public PtzCapabilities(bool isPtzSupported, bool isZoomSupported, bool isFocusSupported)
        {
            IsPtzSupported = isPtzSupported;
            IsZoomSupported = isZoomSupported;
            IsFocusSupported = isFocusSupported;
        }

        public bool IsPtzSupported { get; }

        public bool IsZoomSupported { get; }

        public bool IsFocusSupported { get; }
    }
}
