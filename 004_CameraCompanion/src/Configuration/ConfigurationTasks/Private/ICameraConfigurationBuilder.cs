/*
 * Builds CameraConfiguration objects synchronously: from ConfigurationInfo, from a record
 * configuration applied to the current configuration, or as an empty configuration for a camera
 * id.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
	internal interface ICameraConfigurationBuilder
	{
		IEnumerable<CameraConfiguration> BuildCameraConfigurations(IList<ConfigurationInfo> configurations);
		CameraConfiguration BuildCameraConfiguration(ConfigurationInfo configuration);
		CameraConfiguration BuildCameraConfiguration(CameraRecordConfiguration recordConfiguration, CameraConfiguration currentConfiguration);
		CameraConfiguration BuildEmptyCameraConfiguration(CameraId cameraId);
	}
}
