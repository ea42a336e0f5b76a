/*
 * Cache entry carrying the PTZ position that the focus and zoom parser reads; the position may be
 * null.
 */
using Axis.Vapix.Ptz;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.FocusAndZoom.GroupInfo
{
    internal class FocusAndZoomGroupInfo : IGroupInfo
    {
        public FocusAndZoomGroupInfo(PtzPosition position)
        {
            Position = position;
        }

        public PtzPosition Position { get; }
    }
}
