using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Implements a read-write application site setting.
    /// </summary>
    public class ApplicationSiteSetting<T> : ReadWriteSetting<T>, IApplicationSiteSetting<T>
    {
        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="defaultValue">Default value.</param>
        public ApplicationSiteSetting(T defaultValue)
            : base(defaultValue)
        {
        }
    }
}
