/*
 * Relative paths of the device agent's HTTP API, appended to the agent base address when requests
 * are built.
 */
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration.Private
{
    internal class DeploymentAgentApi
    {
        public const string ProxyApi = "/api/proxy";
        public const string RegistrationApi = "/api/registration";
        public const string EnvironmentApi = "/api/environment";
    }
}
