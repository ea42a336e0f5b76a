namespace Common.Settings
{
    /// <summary>
    /// A setting kept for the current user and the current site.
    /// </summary>
    /// <typeparam name="T">Type of setting.</typeparam>
    public interface IUserSiteSetting<out T> : IReadSetting<T>
    {
    }
}
