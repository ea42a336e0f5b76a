namespace Common.Settings
{
    /// <summary>
    /// Interface for a readable/writeable setting in software.
    /// </summary>
    /// <typeparam name="T">Type of setting.</typeparam>
    public interface IReadWriteSetting<T> : IReadSetting<T>, ISetting
    {
        /// <summary>
        /// Gets or sets the current value of setting.
        /// </summary>
        new T Value { get; set; }
    }
}
