using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class NorraRiaEnvironmentSetting : ApplicationReadOnlySetting<string>, INorraRiaEnvironmentSetting
    {
        /// <summary>
        /// The environment defaults to the cloud stand-in on this machine; "prod" selects the production login address.
        /// </summary>
        public NorraRiaEnvironmentSetting() : base("http://127.0.0.1:5080")
        {
        }
    }
}
