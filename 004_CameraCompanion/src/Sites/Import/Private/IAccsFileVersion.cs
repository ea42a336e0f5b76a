using Common.Settings;
using System;

namespace CameraCompanion.Sites.Import.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.AccsFileVersion</c>.
    /// </summary>
    internal interface IAccsFileVersion : IProductSetting<Version>
    {
    }
}
