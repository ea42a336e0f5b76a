/*
 * Async steps that read a camera's configuration and return an updated CameraConfiguration. Most
 * setters take the stored configuration and return a configuration, so a caller can feed each
 * result into the next step. The storage setter instead takes a list of current configurations and
 * returns a sequence.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
	internal interface IConfigurationTaskBuilder
	{
		Task<CameraConfiguration> GetCameraConfigurationAsync(Camera camera);
		Task<MotionDetectionWindow> GetOrAddDefaultMotionDetectionWindowAsync(CameraConfiguration cameraConfiguration);
		Task<CameraConfiguration> SetCameraRecordConfigurationAsync(CameraRecordConfiguration cameraRecordConfiguration, CameraConfiguration storedCameraConfiguration);
		/// <summary>
		/// Takes the same record configuration as SetCameraRecordConfigurationAsync, plus stream
		/// profile parameters for the schedule.
		/// </summary>
		Task<CameraConfiguration> SetScheduleConfigurationAsync(CameraRecordConfiguration cameraRecordConfiguration, CameraConfiguration storedCameraConfiguration, UpdateStreamProfileParameters streamProfileParameters);
		Task<IEnumerable<CameraConfiguration>> SetStorageConfigurationAsync(StorageConfiguration storageConfiguration, IList<CameraConfiguration> currentConfigurations);
		Task<CameraConfiguration> SetStreamProfilesAsync(IEnumerable<StreamProfile> streamProfiles, CameraConfiguration storedConfiguration);
		/// <summary>
		/// Needs only the stored configuration and stream profile parameters; no record
		/// configuration is involved.
		/// </summary>
		Task<CameraConfiguration> SetLowActionRuleSwitchAsync(CameraConfiguration storedCameraConfiguration, UpdateStreamProfileParameters streamProfileParameters);
	}
}
