namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the product name from the entry assembly's version info.
    /// </summary>
    public interface IProductNameSetting : IProductSetting<string>
    {
    }
}
