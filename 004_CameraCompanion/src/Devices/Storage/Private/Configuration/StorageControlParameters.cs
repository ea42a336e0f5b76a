/*
 * Bundles what a storage control factory needs to build a control for one camera, including
 * callbacks the control can invoke later.
 */
using System;
using System.Collections.Generic;
using CameraCompanion.Cameras;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    internal class StorageControlParameters
    {
        /// <summary>
        /// Every argument except currentStorage must be non-null, so CurrentStorage may be null
        /// while the other properties never are.
        /// </summary>
        public StorageControlParameters(
            Camera camera,
            IStorage currentStorage,
            Action configurationCompleted,
            IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations,
            Action openStorageTroubleshooting,
            Func<int?> getMaxNumberOfDays)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(configurationCompleted, nameof(configurationCompleted));
            Parameter.RequiresNotNull(storageConfigurations, nameof(storageConfigurations));
            Parameter.RequiresNotNull(openStorageTroubleshooting, nameof(openStorageTroubleshooting));
            Parameter.RequiresNotNull(getMaxNumberOfDays, nameof(getMaxNumberOfDays));

            Camera = camera;
            CurrentStorage = currentStorage;
            ConfigurationCompleted = configurationCompleted;
            // Stores the caller's dictionary reference, so changes the caller makes later show
            // through this property.
            StorageConfigurations = storageConfigurations;
            OpenStorageTroubleshooting = openStorageTroubleshooting;
            GetMaxNumberOfDays = getMaxNumberOfDays;
        }

        public Camera Camera { get; }
        public Action ConfigurationCompleted { get; }
        /// <summary>
        /// Maps each storage configuration to the cameras associated with it; the SD card factory
        /// scans its keys for an SD card entry.
        /// </summary>
        public IDictionary<StorageConfiguration, IList<Camera>> StorageConfigurations { get; }
        public Action OpenStorageTroubleshooting { get; }
        public IStorage CurrentStorage { get; }
        /// <summary>
        /// May return null.
        /// </summary>
        public Func<int?> GetMaxNumberOfDays { get; }
    }
}
