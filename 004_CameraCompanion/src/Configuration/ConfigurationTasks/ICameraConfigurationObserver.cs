/*
 * Callback that receives a camera's configuration once it has been updated.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
	public interface ICameraConfigurationObserver
	{
		void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration);
	}
}
