using CameraCompanion.Settings;
using Common.Settings;

namespace CameraCompanion.LiveView
{
    /// <summary>
    /// Setting kept by <c>Settings.HighQualityTimeoutSetting</c>: how long high quality video may run
    /// over a TURN-relayed connection.
    /// </summary>
    internal interface IHighQualityTimeoutSetting : IReadWriteSetting<HighQualityTimeoutSerializable>
    {
    }
}
