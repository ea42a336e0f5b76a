// Stand-in for the maker's Axis.Vapix device API: the three radial distortion terms of a lens.
namespace Axis.Vapix.LensParameters
{
    public class LensParam
    {
        public LensParam(double radialDistortionX, double radialDistortionY, double radialDistortionZ)
        {
            RadialDistortionX = radialDistortionX;
            RadialDistortionY = radialDistortionY;
            RadialDistortionZ = radialDistortionZ;
        }

        public double RadialDistortionX { get; }

        public double RadialDistortionY { get; }

        public double RadialDistortionZ { get; }
    }
}
