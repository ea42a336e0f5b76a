// Stand-in for the maker's Axis.Vapix.Vmd API: the motion detection (VMD 4) configuration of a device.
namespace Axis.Vapix.Vmd
{
    using System.Collections.Generic;

    public class Vmd4Configuration
    {
        public Vmd4Configuration(IList<Vmd4CameraConfiguration> cameras, IList<Vmd4Profile> profiles)
        {
            Cameras = cameras ?? new List<Vmd4CameraConfiguration>();
            Profiles = profiles ?? new List<Vmd4Profile>();
        }

        public IList<Vmd4CameraConfiguration> Cameras { get; }

        public IList<Vmd4Profile> Profiles { get; }
    }
}
