namespace Common.Settings
{
    /// <summary>
    /// A setting kept for the whole application.
    /// </summary>
    /// <typeparam name="T">Type of setting.</typeparam>
    public interface IApplicationSetting<out T> : IReadSetting<T>
    {
    }
}
