namespace Common.Settings
{
    /// <summary>
    /// Special class for generic application settings that will be stored in general application data path.
    /// </summary>
    /// <typeparam name="T">
    /// Generic type of setting.
    /// </typeparam>
    public class ApplicationSetting<T> : ReadWriteSetting<T>, IApplicationSetting<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationSetting{T}"/> class.
        /// </summary>
        /// <param name="defaultValue">
        /// The default value.
        /// </param>
        public ApplicationSetting(T defaultValue)
            : base(defaultValue)
        {
        }
    }
}
