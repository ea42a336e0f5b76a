/*
 * Groups the center-on-point, pan/tilt and zoom commands with settable PTZ and zoom support flags
 * and a settable video source index.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.MechanicalPtz
{
    internal interface IMechanicalPtzCommands 
    {
        MechanicalPtzCenterCommand CenterOnPointCommand { get; }

        MechanicalPtzPanTiltCommand PanTiltCommand { get; }

        MechanicalPtzZoomCommand ZoomCommand { get; }

        bool HasPtzSupport { get; set; }

        bool HasZoomSupport { get; set; }

        uint VideoSourceIndex { get; set; }
    }
}
