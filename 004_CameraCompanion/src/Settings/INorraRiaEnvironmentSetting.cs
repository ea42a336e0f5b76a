using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// The NorraRia cloud environment: "prod", "beta", the name of a dev environment, or a full
    /// absolute address that is taken as the cloud base address as it is.
    /// </summary>
    internal interface INorraRiaEnvironmentSetting : IReadSetting<string>
    {
    }
}
