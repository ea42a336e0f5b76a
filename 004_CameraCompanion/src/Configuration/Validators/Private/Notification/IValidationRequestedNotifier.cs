/*
 * Exposes validation requests as an observable stream of notifications that callers subscribe to.
 */
using System;

namespace CameraCompanion.Configuration.Validators.Private.Notification
{
    internal interface IValidationRequestedNotifier
    {
        IObservable<ValidationRequiredNotification> ValidationRequested { get; }
    }
}
