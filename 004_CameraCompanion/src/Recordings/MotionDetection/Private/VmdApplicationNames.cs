/*
 * Holds the application name strings for VMD 2 and VMD 3.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal class VmdApplicationNames
    {
        public const string Vmd2Name = "VideoMotionDetection";

        public const string Vmd3Name = "VMD3";
    }
}
