namespace Common.Settings
{
    /// <summary>
    /// A setting kept for the whole application and the current site.
    /// </summary>
    /// <typeparam name="T">Type of setting.</typeparam>
    public interface IApplicationSiteSetting<out T> : IReadSetting<T>
    {
    }
}
