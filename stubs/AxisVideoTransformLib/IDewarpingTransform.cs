// Stand-in for the maker's COM video transform library (AxisVideoTransformLib interop): the dewarping
// transform a video element renders through. Renderer: only the members the dewarp behaviours call.
namespace AxisVideoTransformLib
{
    /// <summary>
    /// The dewarping transform of a playing video. Angles are in degrees.
    /// </summary>
    public interface IDewarpingTransform
    {
        double Pan { get; }

        double Tilt { get; }

        double FieldOfView { get; }

        bool Bypass { get; set; }

        double OutputFrameRate { get; set; }

        double EffectLevel { set; }

        /// <summary>1 wall, 2 ceiling, 3 desk.</summary>
        int TiltOrientation { set; }

        /// <summary>Three lens coefficients relative to the native image height.</summary>
        double[] LensProfile { set; }

        /// <summary>A <see cref="AxisVideoTransformLib.ViewType"/> value: the view the transform renders.</summary>
        int ViewType { get; set; }

        void SetPTZPosition(double pan, double tilt, double fieldOfView, bool relative);
    }
}
