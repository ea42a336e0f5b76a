namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Read settings used in Axis services. Must only be set in Axis services, not in plugins.
    /// </summary>
    /// <typeparam name="T">
    /// Generic type of setting.
    /// </typeparam>
    public class ReadSetting<T> : IReadSetting<T>, ISetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadSetting{T}"/> class.
        /// </summary>
        /// <param name="defaultValue">
        /// The default value.
        /// </param>
        public ReadSetting(T defaultValue)
        {
            // This default is returned whenever the setting is missing or cannot be deserialized.
            this.DefaultValue = defaultValue;
        }

        /// <summary>
        /// Gets or sets the default value of the setting.
        /// </summary>
        public T DefaultValue { get; set; }

        /// <summary>
        /// Gets the setting value.
        /// </summary>
        public T Value
        {
            get
            {
                // SettingsService stays null until SetSettingsService is called. Reading Value
                // before then throws NullReferenceException.
                return this.SettingsService.ReadSetting(this, this.DefaultValue);
            }
        }

        /// <summary>
        /// Gets the settings service.
        /// </summary>
        protected ISettingsService SettingsService { get; private set; }

        /// <summary>
        /// Writes the setting to the settings file(s).
        /// </summary>
        public void WriteSetting()
        {
            // This writes back the value just read, so a missing setting gets its default
            // persisted.
            this.SettingsService.WriteSetting(this, this.Value);
        }

        /// <summary>
        /// Sets the settings service. This function is only to be used by the settings service upon ready
        /// </summary>
        /// <param name="settingsService">The settings service.</param>
        public void SetSettingsService(ISettingsService settingsService)
        {
            this.SettingsService = settingsService;
            // OnReady runs after the service is assigned, so overrides can already read values.
            this.OnReady();
        }

        /// <summary>
        /// Executed when settings service is properly set.
        /// </summary>
        public virtual void OnReady()
        {
        }
    }
}
