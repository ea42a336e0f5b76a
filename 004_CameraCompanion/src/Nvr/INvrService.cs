/*
 * Holds the collection of NVR devices and is marked SingleInstance. It synchronizes from an
 * internet site, bulk-adds serialized NVRs, and adds one device asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras.Serializable;
using CameraCompanion.Devices;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Nvr
{
	[SingleInstance]
	internal interface INvrService
	{
		IReadOnlyCollection<Device> Devices { get; }
		void Synchronize(InternetSite internetSite);
		void AddRange(IEnumerable<NvrSerializable> nvrDevices);
		Task AddAsync(Device nvrDevice);
	}
}
