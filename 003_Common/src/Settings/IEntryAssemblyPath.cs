namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the folder of the entry assembly.
    /// </summary>
    public interface IEntryAssemblyPath : IProductSetting<string>
    {
    }
}
