using System.Windows.Media.Media3D;
using AxisVideoTransformLib;

namespace Telvonex.Dewarp.Private
{
    /// <summary>
    /// Drives the dewarping transform of a playing video. Pan and tilt are in degrees, the field of
    /// view in radians.
    /// </summary>
    internal interface IDewarpingService
    {
        double Pan { get; }

        double Tilt { get; }

        double FieldOfView { get; }

        bool IsInitialized { get; }

        bool IsDewarpEnabled { get; set; }

        double OutputFrameRate { get; set; }

        void Initialize(IDewarpingTransform newDewarpingTransform);

        void SetPTZPosition(double pan, double tilt, double fieldOfView);

        void SetLensProfile(Vector3D lensProfile, int nativeImageHeight);

        void SetTiltOrientation(TiltOrientation tiltOrientation);

        void SetEffectLevel(double level);

        void ResetZoom();
    }
}
