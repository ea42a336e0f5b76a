/*
 * Runs pre-storage installation on NVR devices, either for one device or for several in one call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.Tunnel;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private
{
	internal interface INvrPreStorageConfigurationService
	{
		Task InstallAsync(IEnumerable<Device> nvrDevices);
		Task InstallAsync(Device device);
	}
}
