/*
 * Splits camera configuration work into a base contract and an extension. The base covers
 * observers registered per CameraId, network share and SD card storage, record configurations with
 * stream profile parameters, and the motion detection window. It also has install/start and stop
 * pairs for motion detection versions 2 and 3, plus repair, deactivation and reading the stored
 * configuration. The extended interface adds bulk refreshes and the option to force a refresh of
 * every cache.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
	public interface ICameraConfigurationService : ICameraConfigurationServiceBase
	{
		/// <summary>
		/// forceRefreshAllCaches defaults to false only here. The RefreshCameraConfigurationAsync
		/// overloads require it to be passed.
		/// </summary>
		Task RefreshConfigurationAsync(IEnumerable<Camera> cameras, bool forceRefreshAllCaches = false);
		Task RefreshCameraConfigurationAsync(Camera camera, bool forceRefreshAllCaches);
		Task RefreshCameraConfigurationAsync(IEnumerable<Camera> cameras, bool forceRefreshAllCaches);
	}

	public interface ICameraConfigurationServiceBase
	{
		void RegisterConfigurationObserver(CameraId cameraId, ICameraConfigurationObserver configurationObserver);
		void UnregisterConfigurationObserver(CameraId cameraId, ICameraConfigurationObserver observer);
		Task SetNetworkShareStorageConfigurationAsync(StorageConfiguration storageConfiguration, Camera camera);
		/// <summary>
		/// Each storage configuration maps to the camera ids it applies to, so one call can give
		/// different SD card settings to several cameras.
		/// </summary>
		Task SetSDCardStorageConfigurationsAsync(Camera camera, IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> configurations);
		Task SetCameraRecordConfigurationsAsync(IList<CameraRecordConfiguration> recordConfigurations, Camera camera, UpdateStreamProfileParameters streamProfileParameters);
		Task<MotionDetectionWindow> GetOrAddMotionDetectionWindowAsync(Camera camera);
		Task RefreshConfigurationAsync(Camera camera);
		Task<bool> InstallAndStartVideoMotionDetection2Async(Camera camera);
		Task<bool> StopVideoMotionDetection2Async(Camera camera);
		Task RepairConfigurationErrorAsync(Camera camera);
		Task<bool> DeactivateRecordConfigurationsAsync(Camera camera);
		Task<bool> InstallAndStartVideoMotionDetection3Async(Camera camera);
		Task<bool> StopVideoMotionDetection3Async(Camera camera);
		/// <summary>
		/// The only member of this interface that takes a CancellationToken.
		/// </summary>
		Task<RecordingType> GetCurrentVideoMotionRecordingTypeAsync(Camera camera, System.Threading.CancellationToken ct);
		CameraConfiguration GetStoredConfiguration(Camera camera);
	}
}
