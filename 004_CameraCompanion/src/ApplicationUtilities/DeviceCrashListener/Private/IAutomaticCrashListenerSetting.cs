using Common.Settings;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.AutomaticCrashListener</c>.
    /// </summary>
    internal interface IAutomaticCrashListenerSetting : IReadWriteSetting<bool>
    {
    }
}
