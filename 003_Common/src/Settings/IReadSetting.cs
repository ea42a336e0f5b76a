namespace Common.Settings
{
    /// <summary>
    /// Interface for a readable setting in software.
    /// </summary>
    /// <typeparam name="T">Type of setting.</typeparam>
    public interface IReadSetting<out T> : ISetting
    {
        /// <summary>
        /// Gets the default value of setting.
        /// </summary>
        T DefaultValue { get; }

        /// <summary>
        /// Gets the current value of setting.
        /// </summary>
        T Value { get; }
    }
}
