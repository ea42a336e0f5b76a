namespace Common.Settings
{
    /// <summary>
    /// Setting that may be both read and written by a user.
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    public class UserSetting<T> : ReadWriteSetting<T>, IUserSetting<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserSetting{T}"/> class.
        /// </summary>
        /// <param name="defaultValue">Default value.</param>
        public UserSetting(T defaultValue)
            : base(defaultValue)
        {
        }
    }

    /// <summary>
    /// Gobal setting that may not be written by a user, only read.
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    public class ApplicationReadOnlySetting<T> : ReadSetting<T>, IApplicationSetting<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationReadOnlySetting{T}"/> class.
        /// </summary>
        /// <param name="defaultValue">Default value.</param>
        public ApplicationReadOnlySetting(T defaultValue)
            : base(defaultValue)
        {
        }
    }
}
