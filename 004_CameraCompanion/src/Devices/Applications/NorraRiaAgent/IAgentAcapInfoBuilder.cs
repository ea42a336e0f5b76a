using CameraCompanion.Devices.Applications.Private;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent
{
    /// <summary>
    /// The members of <see cref="AgentAcapInfoBuilder"/> that its callers use.
    /// </summary>
    internal interface IAgentAcapInfoBuilder : IAcapInfoBuilder
    {
    }
}
