/*
 * Publish builds a ValidationRequiredNotification and pushes it to subscribers of
 * ValidationRequested only when the configuration status service reports the device's
 * configuration as complete. Otherwise the request is logged at debug level and dropped, not
 * queued for later. One Subject carries every published notification from publishers to observers.
 * Disposing the mediator disposes that Subject, so it ends the stream for all subscribers.
 */
using System;
using System.Reactive.Subjects;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.ApplicationStartup.Services;

namespace CameraCompanion.Configuration.Validators.Private.Notification
{
    [SingleInstance]
    internal class ValidationRequestedMediator : IValidationRequestedNotifier, IValidationRequestedPublisher, IAutoStartedPlugin, IDisposable
    {
        private readonly IConfigurationStatusService configurationStatusService;

        /// <summary>
        /// Shared by Publish and ValidationRequested; a Subject is hot, so observers only receive
        /// notifications published after they subscribe.
        /// </summary>
        private readonly Subject<ValidationRequiredNotification> subject = new Subject<ValidationRequiredNotification>();

        public ValidationRequestedMediator(IConfigurationStatusService configurationStatusService)
        {
            this.configurationStatusService = configurationStatusService;
        }
        
        public IObservable<ValidationRequiredNotification> ValidationRequested => subject;

        public void Publish(CameraId cameraId, string serialNumber, bool validateDevice)
        {
            // Checked before the status lookup, so a null or whitespace serial number never
            // reaches the configuration status service.
            Axis.Core.Contracts.Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            
            var notification = new ValidationRequiredNotification(cameraId, serialNumber, validateDevice);

            // The check is per device serial number, so a request made while that device is being
            // configured is lost rather than retried here.
            if (configurationStatusService.IsConfigurationComplete(serialNumber))
            {
                Log.Info($"Publishing {notification}.");
                subject.OnNext(notification);
                return;
            }
            
            Log.Debug($"Not publishing: {notification}. Device is currently being configured.");
        }

        public void Dispose()
        {
            subject.Dispose();
        }

        public void Start()
        {
            
        }
    }
}
