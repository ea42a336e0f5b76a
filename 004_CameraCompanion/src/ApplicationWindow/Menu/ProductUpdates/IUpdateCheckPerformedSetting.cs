using Common.Settings;
using System;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    /// <summary>
    /// Setting kept by <c>Settings.UpdateCheckPerformed</c>.
    /// </summary>
    internal interface IUpdateCheckPerformedSetting : IReadWriteSetting<DateTime>
    {
    }
}
