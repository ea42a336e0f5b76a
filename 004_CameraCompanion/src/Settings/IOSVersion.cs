using Common.Settings;
using System;

namespace Common.OS
{
    /// <summary>
    /// Setting kept by <c>Settings.OSVersion</c>.
    /// </summary>
    internal interface IOSVersion : IProductSetting<Version>
    {
    }
}
