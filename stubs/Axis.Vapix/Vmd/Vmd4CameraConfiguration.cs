// Stand-in for the maker's Axis.Vapix.Vmd API: one video source (camera) entry of a motion detection configuration.
namespace Axis.Vapix.Vmd
{
    public class Vmd4CameraConfiguration
    {
        public Vmd4CameraConfiguration(bool active, int id, int rotation)
        {
            Active = active;
            Id = id;
            Rotation = rotation;
        }

        public bool Active { get; }

        /// <summary>The 1-based video source.</summary>
        public int Id { get; }

        public int Rotation { get; }
    }
}
