/*
 * Holds the fixed name of the motion detection include window as a read-only string setting for
 * the Vmd1 motion detection code.
 */
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraMotionDetectionWindowName : ApplicationReadOnlySetting<string>, IMotionWindowNameSetting
    {
        public CameraMotionDetectionWindowName() : base("ACC_Window")
        {
        }
    }
}
