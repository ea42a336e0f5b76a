using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    /// <summary>
    /// Setting kept by <c>Settings.IsInitialUpdateCheck</c>.
    /// </summary>
    internal interface IIsInitialUpdateCheckSettings : IReadWriteSetting<bool>
    {
    }
}
