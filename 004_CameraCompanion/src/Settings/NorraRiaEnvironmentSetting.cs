using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class NorraRiaEnvironmentSetting : ApplicationReadOnlySetting<string>, INorraRiaEnvironmentSetting
    {
        /// <summary>
        /// The environment defaults to "prod", which selects the production login address.
        /// </summary>
        public NorraRiaEnvironmentSetting() : base("prod")
        {
        }
    }
}
