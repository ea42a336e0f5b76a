/*
 * Holds one first-generation motion detection setup: an include rectangle, an exclude rectangle
 * (empty when none is set) and a named sensitivity. All values are set only through the
 * constructor.
 */
using System.Drawing;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal class Vmd1Configuration : IVmdConfiguration
    {
        public Vmd1Configuration(Rectangle include, Rectangle exclude, MotionDetectionSensitivity sensitivity)
        {
            IncludeWindow = include;
            ExcludeWindow = exclude;
            Sensitivity = sensitivity;
        }

        public Rectangle IncludeWindow { get; private set; }

        public Rectangle ExcludeWindow { get; private set; }

        public MotionDetectionSensitivity Sensitivity { get; private set; }
    }
}
