namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the folder for machine-wide settings files.
    /// </summary>
    public interface IApplicationDataPath : IProductSetting<string>
    {
    }
}
