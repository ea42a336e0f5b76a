/*
 * Asynchronously builds, for a given device, the Request objects that read its proxy, set a proxy
 * value, or register it under a name.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration.Private;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration
{
	internal interface IDeploymentAgentRequestBuilder
	{
		Task<Request> GetProxyRequestAsync(Device device);
		Task<Request> SetProxyRequestAsync(Device device, string proxy);
		Task<Request> SetRegistrationRequestAsync(Device device, string name);
	}
}
