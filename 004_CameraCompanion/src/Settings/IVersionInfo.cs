

namespace Common.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.VersionInfo</c>.
    /// </summary>
    internal interface IVersionInfo : IProductSetting<AssemblyInfo>
    {
    }
}
