using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Implements a read-only application site setting.
    /// </summary>
    public class ApplicationSiteReadOnlySetting<T> : ReadSetting<T>, IApplicationSiteSetting<T>
    {
        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="value">A value stored in the Settings file.</param>
        public ApplicationSiteReadOnlySetting(T value)
            : base(value)
        {
        }
    }
}
