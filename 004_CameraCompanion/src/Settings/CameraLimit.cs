/*
 * Holds the camera limit as a read-only integer setting fixed at 16.
 */
using CameraCompanion.Sites;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraLimit : ApplicationReadOnlySetting<int>, ICameraLimitSetting
    {
        public CameraLimit()
            : base(16)
        {
        }
    }
}
