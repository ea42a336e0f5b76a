namespace Common.Settings
{
    /// <summary>
    /// The read write setting.
    /// </summary>
    /// <typeparam name="T">
    /// Generic type of setting.
    /// </typeparam>
    public class ReadWriteSetting<T> : ReadSetting<T>, IReadWriteSetting<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadWriteSetting{T}"/> class. 
        /// </summary>
        /// <param name="defaultValue">
        /// The default value.
        /// </param>
        public ReadWriteSetting(T defaultValue) : base(defaultValue)
        {
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public new T Value
        {
            get
            {
                // Value hides the base property instead of overriding it. Code holding a
                // ReadSetting<T> reference gets only the read-only getter.
                return this.SettingsService.ReadSetting(this, this.DefaultValue);
            }

            set
            {
                // Every assignment goes straight through to the service. The repository then saves
                // the whole file on each set.
                this.SettingsService.WriteSetting(this, value);
            }
        }
    }
}
