/*
 * Pairs a camera with its settings for use together; both values are stored as given, with no null
 * checks.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Info;

namespace CameraCompanion.Recordings.MotionDetection.Vmd3
{
    internal class Vmd3Data
    {
        public Vmd3Data(VapixCamera camera, Vmd3Configuration configuration)
        {
            Camera = camera;
            Configuration = configuration;
        }

        public VapixCamera Camera { get; }
        public Vmd3Configuration Configuration { get; }
    }
}
