/*
 * Adds a batch of addable cameras and serialized NVRs in one call.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras.Serializable;

namespace CameraCompanion.Cameras
{
	public interface IAddDeviceService
	{
		void AddDevices(IEnumerable<AddableCamera> cameras, IEnumerable<NvrSerializable> nvrs);
	}
}
