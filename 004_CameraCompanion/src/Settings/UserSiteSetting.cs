using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Implements a read-write user site setting.
    /// </summary>
    /// <typeparam name="T">Type of stored data.</typeparam>
    public class UserSiteSetting<T> : ReadWriteSetting<T>, IUserSiteSetting<T>
    {
        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="defaultValue">Default value.</param>
        public UserSiteSetting(T defaultValue)
            : base(defaultValue)
        {
        }
    }
}
