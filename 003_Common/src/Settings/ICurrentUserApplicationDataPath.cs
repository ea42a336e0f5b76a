namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the folder for the current user's settings files.
    /// </summary>
    public interface ICurrentUserApplicationDataPath : IProductSetting<string>
    {
    }
}
