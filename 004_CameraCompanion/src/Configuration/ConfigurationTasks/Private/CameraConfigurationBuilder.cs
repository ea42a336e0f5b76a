/*
 * Builds immutable CameraConfiguration values, either from freshly read ConfigurationInfo or by
 * copying an existing configuration with one part replaced. Instance methods resolve the camera
 * through the camera service, so a result carries the service's current Camera object and falls
 * back to the camera held in the input when the service returns none. The static overloads do not
 * touch the service and copy every other field unchanged. Record configurations are split into a
 * continuous slot and a motion slot, and the stream-profile overload re-links both slots to
 * profiles of the same name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using Axis.Core.Contracts;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
	internal class CameraConfigurationBuilder : ICameraConfigurationBuilder
	{
		private readonly ICameraService cameraService;

		public CameraConfigurationBuilder(ICameraService cameraService)
		{
			this.cameraService = cameraService;
		}

		public IEnumerable<CameraConfiguration> BuildCameraConfigurations(IList<ConfigurationInfo> configurations)
		{
			Parameter.RequiresNotNull(configurations);

			// ToList evaluates the mapping eagerly, so each ConfigurationInfo is built once and
			// the service lookups happen here rather than on each later enumeration of the result.
			return configurations.Select(this.BuildCameraConfiguration).ToList();
		}

		public CameraConfiguration BuildCameraConfiguration(ConfigurationInfo configuration)
		{
			Parameter.RequiresNotNull(configuration);

			return new CameraConfiguration(
				this.cameraService.TryGetCamera(configuration.Camera.Id) ?? configuration.Camera,
				configuration.StorageInfo.StorageStatus,
				configuration.RecordInfo.ContinuousRecordConfiguration,
				configuration.RecordInfo.MotionRecordConfiguration,
				configuration.StorageInfo.StorageConfigurations,
				configuration.StorageInfo.SelectedStorageConfiguration,
				configuration.StorageInfo.OldestRecording,
				configuration.StreamProfiles);
		}

		public CameraConfiguration BuildCameraConfiguration(CameraRecordConfiguration recordConfiguration, CameraConfiguration currentConfiguration)
		{
			Parameter.RequiresNotNull(recordConfiguration);
			Parameter.RequiresNotNull(currentConfiguration);

			// Only the slot matching the incoming recording type is replaced; the other slot is
			// taken from the current configuration. For example, a Continuous configuration keeps
			// the current motion configuration and becomes the new continuous one.
			CameraRecordConfiguration motionConfiguration, continuousConfiguration;
			var recordingType = recordConfiguration.RecordingType;
			switch (recordingType)
			{
				case RecordingType.Continuous:
					(motionConfiguration, continuousConfiguration) = (currentConfiguration.MotionRecordConfiguration, recordConfiguration);
					break;

				// Motion and custom types both go to the motion slot, so a custom configuration
				// replaces any current motion configuration.
				case RecordingType type when type.IsMotionOrCustomType():
					(motionConfiguration, continuousConfiguration) = (recordConfiguration, currentConfiguration.ContinuousRecordConfiguration);
					break;

				default:
					// Any other recording type cannot be assigned to either slot and is rejected
					// instead of silently dropped.
					throw new InvalidEnumArgumentException(nameof(recordConfiguration), (int) recordingType, typeof(RecordingType));
			}

			return new CameraConfiguration(this.cameraService.TryGetCamera(currentConfiguration.Camera.Id) ?? currentConfiguration.Camera, currentConfiguration.StorageStatus,
				continuousConfiguration, motionConfiguration, currentConfiguration.StorageConfigurations, currentConfiguration.SelectedStorageConfiguration, currentConfiguration.OldestRecording, currentConfiguration.StreamProfiles);
		}

		/// <summary>
		/// Copies the configuration with only the storage status replaced; the camera is reused as
		/// is, not looked up again.
		/// </summary>
		public static CameraConfiguration BuildCameraConfiguration(CameraConfiguration cameraConfiguration, StorageStatus storageStatus)
		{
			return new CameraConfiguration(cameraConfiguration.Camera, storageStatus,
				cameraConfiguration.ContinuousRecordConfiguration, cameraConfiguration.MotionRecordConfiguration, cameraConfiguration.StorageConfigurations,
				cameraConfiguration.SelectedStorageConfiguration, cameraConfiguration.OldestRecording, cameraConfiguration.StreamProfiles);
		}

		/// <summary>
		/// Copies the configuration with only the camera replaced.
		/// </summary>
		public static CameraConfiguration BuildCameraConfiguration(CameraConfiguration cameraConfiguration, Camera camera)
		{
			return new CameraConfiguration(camera, cameraConfiguration.StorageStatus,
				cameraConfiguration.ContinuousRecordConfiguration, cameraConfiguration.MotionRecordConfiguration, cameraConfiguration.StorageConfigurations,
				cameraConfiguration.SelectedStorageConfiguration, cameraConfiguration.OldestRecording, cameraConfiguration.StreamProfiles);
		}

		public static CameraConfiguration BuildCameraConfiguration(CameraConfiguration cameraConfiguration, IEnumerable<StreamProfile> streamProfiles)
		{
			var motionConfiguration = cameraConfiguration.MotionRecordConfiguration;
			var continuousConfiguration = cameraConfiguration.ContinuousRecordConfiguration;
			// A null record configuration stays null; only existing ones are rebuilt, with every
			// field except the stream profile copied.
			if(motionConfiguration != null)
			{
				// Profiles are matched by name, so an old profile object is swapped for the
				// equally named one in the new list. If no profile in the list has that name,
				// FirstOrDefault yields null and the record configuration ends up with no stream
				// profile.
				var updatedProfile = streamProfiles.FirstOrDefault(profile => profile.Name == motionConfiguration.StreamProfile?.Name);
				motionConfiguration = new CameraRecordConfiguration(
					motionConfiguration.RecordingType, updatedProfile, motionConfiguration.StorageId, motionConfiguration.IsEnabled,
					motionConfiguration.Schedules, motionConfiguration.MotionDetectionWindow, motionConfiguration.ActiveScheduleIds, motionConfiguration.PreBuffer, motionConfiguration.PostBuffer,
					motionConfiguration.ConditionDescriptions, motionConfiguration.EnabledActionRuleNames);
			}
			if(continuousConfiguration != null)
			{
				var updatedProfile = streamProfiles.FirstOrDefault(profile => profile.Name == continuousConfiguration.StreamProfile?.Name);
				continuousConfiguration = new CameraRecordConfiguration(
					continuousConfiguration.RecordingType, updatedProfile, continuousConfiguration.StorageId, continuousConfiguration.IsEnabled,
					continuousConfiguration.Schedules, continuousConfiguration.MotionDetectionWindow, continuousConfiguration.ActiveScheduleIds, continuousConfiguration.PreBuffer, continuousConfiguration.PostBuffer,
					continuousConfiguration.ConditionDescriptions, continuousConfiguration.EnabledActionRuleNames);
			}
			// The new profile sequence is stored as passed; it has already been searched once per
			// non-null record configuration, so a lazily produced sequence is enumerated more than
			// once.
			return new CameraConfiguration(cameraConfiguration.Camera, cameraConfiguration.StorageStatus,
				continuousConfiguration, motionConfiguration, cameraConfiguration.StorageConfigurations,
				cameraConfiguration.SelectedStorageConfiguration, cameraConfiguration.OldestRecording, streamProfiles);
		}

		public CameraConfiguration BuildEmptyCameraConfiguration(CameraId cameraId)
		{
			// When the service has no such camera, an EmptyCamera stands in, so the result never
			// has a null camera.
			if (!this.cameraService.TryGetCamera(cameraId, out var camera))
			{
				camera = new EmptyCamera();
			}

			// Placeholder with Unknown storage status, empty storage list and stream profiles, and
			// no record, selected-storage or oldest-recording values; the null-forgiving operators
			// only silence nullability checks, so readers of those properties get null.
			return new CameraConfiguration(camera, StorageStatus.Unknown, null!, null!, new List<StorageConfiguration>(), null!, null, Enumerable.Empty<StreamProfile>());
		}
	}
}
