namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    using System;
    using System.Collections.Generic;

    using Axis.Core;
    using Contracts = Axis.Core.Contracts;

    using CameraCompanion.Devices.Storage;

    /// <summary>
    /// The storage configuration info.
    /// </summary>
    internal class StorageConfigurationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageConfigurationInfo"/> class.
        /// </summary>
        /// <param name="storageStatus">
        /// The storage status.
        /// </param>
        /// <param name="storageConfigurations">
        /// The storage configurations.
        /// </param>
        /// <param name="selectedStorageConfiguration">
        /// The selected storage configuration.
        /// </param>
        /// <param name="oldestRecording">
        /// The oldest recording.
        /// </param>
        public StorageConfigurationInfo(
            StorageStatus storageStatus,
            IList<StorageConfiguration> storageConfigurations,
            StorageConfiguration selectedStorageConfiguration,
            DateTime? oldestRecording)
        {
            // Only the list is checked here; status, selection and oldest recording may be null,
            // and the list is kept by reference, not copied.
            Contracts.Parameter.RequiresNotNull(storageConfigurations, nameof(storageConfigurations));

            // The setters are private, so these four values are fixed for the life of the
            // instance.
            this.StorageStatus = storageStatus;
            this.StorageConfigurations = storageConfigurations;
            this.SelectedStorageConfiguration = selectedStorageConfiguration;
            this.OldestRecording = oldestRecording;
        }

        /// <summary>
        /// Gets the storage status.
        /// </summary>
        /// <value>
        /// The storage status.
        /// </value>
        public StorageStatus StorageStatus { get; private set; }

        /// <summary>
        /// Gets the storage configurations.
        /// </summary>
        /// <value>
        /// The storage configurations.
        /// </value>
        public IList<StorageConfiguration> StorageConfigurations { get; private set; }

        /// <summary>
        /// Gets the selected storage configuration.
        /// </summary>
        /// <value>
        /// The selected storage configuration.
        /// </value>
        public StorageConfiguration SelectedStorageConfiguration { get; private set; }

        /// <summary>
        /// Gets the oldest recording.
        /// </summary>
        /// <value>
        /// The oldest recording.
        /// </value>
        public DateTime? OldestRecording { get; private set; }
    }
}
