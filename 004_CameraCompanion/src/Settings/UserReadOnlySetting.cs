using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Implements a read-only user setting.
    /// </summary>
    /// <typeparam name="T">Type of stored data.</typeparam>
    public class UserReadOnlySetting<T> : ReadSetting<T>, IUserSetting<T>
    {
        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="value">A value stored in the user settings file.</param>
        public UserReadOnlySetting(T value)
            : base(value)
        {
        }
    }
}
