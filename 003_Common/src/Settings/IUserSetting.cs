namespace Common.Settings
{
    /// <summary>
    /// A setting kept for the current user.
    /// </summary>
    /// <typeparam name="T">Type of setting.</typeparam>
    public interface IUserSetting<out T> : IReadSetting<T>
    {
    }
}
