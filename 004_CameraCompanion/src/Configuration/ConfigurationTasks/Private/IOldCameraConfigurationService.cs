/*
 * Extends the base configuration contract with removing observers for many cameras at once.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
	internal interface IOldCameraConfigurationService : ICameraConfigurationServiceBase
	{
		void UnregisterConfigurationObservers(IEnumerable<CameraId> cameras);
	}
}
