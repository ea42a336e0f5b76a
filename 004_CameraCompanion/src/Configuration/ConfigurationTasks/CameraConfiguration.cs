using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using System;
using System.Collections.Generic;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// Class containing the configuration for a camera.
    /// </summary>
    public class CameraConfiguration
    {
        /// <summary>
        /// Constructor for a Camera configuration.
        /// </summary>
        /// <param name="camera">Reference to the corresponding camera.</param>
        /// <param name="storageStatus">Storage status.</param>
        /// <param name="continuousRecordConfiguration">Continuous record configuration.</param>
        /// <param name="motionRecordConfiguration">Motion record configuration.</param>
        /// <param name="storageConfigurations">Available storage for the camera.</param>
        /// <param name="selectedStorageConfiguration">The storage selected.</param>
        /// <param name="oldestRecording">Oldest recording on the device.</param>
        /// <param name="streamProfiles">The stream profiles</param>
        public CameraConfiguration(
            Camera camera,
            StorageStatus storageStatus,
            CameraRecordConfiguration continuousRecordConfiguration,
            CameraRecordConfiguration motionRecordConfiguration,
            IList<StorageConfiguration> storageConfigurations,
            StorageConfiguration selectedStorageConfiguration,
            DateTime? oldestRecording,
            IEnumerable<StreamProfile> streamProfiles)
        {
            this.Camera = camera;
            this.StorageStatus = storageStatus;
            this.ContinuousRecordConfiguration = continuousRecordConfiguration;
            this.MotionRecordConfiguration = motionRecordConfiguration;
            // The list is stored as passed, not copied, so changes the caller makes to it stay
            // visible through this property.
            this.StorageConfigurations = storageConfigurations;
            this.SelectedStorageConfiguration = selectedStorageConfiguration;
            // Null when no oldest recording date is available.
            this.OldestRecording = oldestRecording;
            // The sequence is kept as given and not materialised; a lazy sequence is evaluated
            // again on each enumeration.
            this.StreamProfiles = streamProfiles;
        }

        /// <summary>
        /// Gets the camera referenced in this configuration.
        /// </summary>
        public Camera Camera { get; }

        /// <summary>
        /// Gets the storage status.
        /// </summary>
        public StorageStatus StorageStatus { get; }

        /// <summary>
        /// Gets the continuous record configuration.
        /// </summary>
        public CameraRecordConfiguration ContinuousRecordConfiguration { get; }

        /// <summary>
        /// Gets the motion record configuration.
        /// </summary>
        public CameraRecordConfiguration MotionRecordConfiguration { get; }

        /// <summary>
        /// Gets the available storage configurations for the camera.
        /// </summary>
        public IList<StorageConfiguration> StorageConfigurations { get; }

        /// <summary>
        /// Gets the selected storage configuration for the camera.
        /// </summary>
        public StorageConfiguration SelectedStorageConfiguration { get; }

        /// <summary>
        /// Gets the date of the oldest recording
        /// </summary>
        public DateTime? OldestRecording { get; }

        /// <summary>
        /// Gets a value indicating the supported stream profiles for the camera.
        /// </summary>
        public IEnumerable<StreamProfile> StreamProfiles { get; }
    }
}
