// Stand-in for the maker's Axis.Vapix.Vmd API: the motion detection lite configuration of a device
// (boxed areas, same shape as VMD 4).
namespace Axis.Vapix.Vmd
{
    using System.Collections.Generic;

    public class VmdLiteConfiguration
    {
        /// <summary>An empty configuration: no cameras, no profiles.</summary>
        public VmdLiteConfiguration()
            : this(null, null)
        {
        }

        public VmdLiteConfiguration(IList<Vmd4CameraConfiguration> cameras, IList<Vmd4Profile> profiles)
        {
            Cameras = cameras ?? new List<Vmd4CameraConfiguration>();
            Profiles = profiles ?? new List<Vmd4Profile>();
        }

        public IList<Vmd4CameraConfiguration> Cameras { get; }

        public IList<Vmd4Profile> Profiles { get; }
    }
}
