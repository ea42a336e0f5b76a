/*
 * Supplies the automatic update-check configuration as a read-only application setting whose value
 * is a newly constructed AutomaticCheckForUpdateSettings.
 */
using Common.Settings;
using CameraCompanion.ApplicationStartup.Services.Private;

namespace CameraCompanion.Settings
{
    internal class AutomaticCheckForUpdate : ApplicationReadOnlySetting<AutomaticCheckForUpdateSettings>,
        IAutomaticCheckForUpdateSettings
    {
        public AutomaticCheckForUpdate() : base(new AutomaticCheckForUpdateSettings())
        {

        }
    }
}
