/*
 * Keeps an in-memory list of the latest configuration per camera, fed by the configuration service
 * through the observer callback. The constructor subscribes to camera collection changes. Added
 * cameras get this object registered as their observer, and cameras being removed are unregistered
 * and their stored configuration dropped. Reads filter the list by device serial number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraServiceChanges;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    [SingleInstance]
    public class CameraConfigurationAdapterService : ICameraConfigurationAdapterService, ICameraConfigurationObserver
    {
        private readonly ICameraConfigurationService cameraConfigurationService;
        /// <summary>
        /// Every access locks on the list itself.
        /// </summary>
        private readonly IList<CameraConfiguration> configurations;

        public CameraConfigurationAdapterService(
            ICameraConfigurationService cameraConfigurationService,
            ICameraChangedService cameraChangedService)
        {
            this.cameraConfigurationService = cameraConfigurationService;
            configurations = new List<CameraConfiguration>();

            // Removal is handled on the Removing notification, before the cameras are gone, while
            // registration waits for Added.
            cameraChangedService
                .CameraCollectionChanged
                .Where(notification => notification.Action == CameraCollectionChangedAction.Removing)
                .Subscribe(notification => CamerasRemoved(notification.Cameras));

            cameraChangedService
                .CameraCollectionChanged
                .Where(notification => notification.Action == CameraCollectionChangedAction.Added)
                .Subscribe(notification => CamerasAdded(notification.Cameras));
        }

        public IReadOnlyCollection<CameraConfiguration> GetCameraConfigurations(string serialNumber)
        {
            lock (configurations)
            {
                // Returns a copy made under the lock, so callers can enumerate it while updates
                // continue. Several cameras of one device may match.
                return configurations
                    .Where(config => config.Camera.SerialNumber == serialNumber)
                    .ToList();
            }
        }

        public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
        {
            lock (configurations)
            {
                // At most one configuration per camera id is kept, and an update replaces the old
                // entry. When no entry exists, FirstOrDefault yields null and List.Remove(null)
                // simply returns false before the add.
                var oldConfiguration = configurations
                    .FirstOrDefault(config => config.Camera.Id == cameraConfiguration.Camera.Id);

                configurations.Remove(oldConfiguration);
                configurations.Add(cameraConfiguration);
            }
        }

        private void CamerasAdded(IEnumerable<Camera> cameras)
        {
            foreach (var camera in cameras)
            {
                cameraConfigurationService.RegisterConfigurationObserver(camera.Id, this);
            }
        }

        private void CamerasRemoved(IEnumerable<Camera> cameras)
        {
            foreach (var camera in cameras)
            {
                cameraConfigurationService.UnregisterConfigurationObserver(camera.Id, this);

                lock (configurations)
                {
                    var oldConfiguration = configurations
                        .FirstOrDefault(config => config.Camera.Id == camera.Id);

                    if (oldConfiguration != null)
                    {
                        configurations.Remove(oldConfiguration);
                    }
                }
            }
        }
    }
}
