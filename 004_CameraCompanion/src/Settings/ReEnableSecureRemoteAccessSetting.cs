using Common.Settings;

namespace CameraCompanion.Settings
{ 
    internal class ReEnableSecureRemoteAccessSetting : ApplicationReadOnlySetting<bool>, IReEnableSecureRemoteAccessSetting
    {
        /// <summary>
        /// Base value is false; this setting has no run-time setter.
        /// </summary>
        public ReEnableSecureRemoteAccessSetting() 
			: base(false)
        {
        }
    }
}
