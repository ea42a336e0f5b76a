namespace Common.Settings
{
    /// <summary>
    /// Product setting that gives the product version of the program.
    /// </summary>
    public interface IProductVersion : IProductSetting<string>
    {
    }
}
