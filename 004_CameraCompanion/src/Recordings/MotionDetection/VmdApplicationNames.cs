/*
 * Application names for motion detection variants 2, 3 and 4, as plain constants.
 */
namespace CameraCompanion.Recordings.MotionDetection
{
    public static class VmdApplicationNames
    {
        public const string Vmd2Name = "VideoMotionDetection";

        public const string Vmd3Name = "VMD3";

        public const string Vmd4Name = "vmd";
    }
}
