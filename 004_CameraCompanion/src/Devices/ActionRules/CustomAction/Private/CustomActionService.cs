/*
 * Keeps one replaying state stream per device serial number and virtual port, and triggers custom
 * actions by setting virtual input ports on the device. Streams are created lazily under a lock,
 * either by subscribers or by incoming virtual input notifications, and each notification is
 * pushed into its matching stream. All triggering goes through one helper that gives each port
 * change its own timeout and turns Vapix errors and timeouts into false. When removed cameras
 * leave no camera with the same serial number, every stream for that serial number is disposed and
 * dropped.
 */
namespace CameraCompanion.Devices.ActionRules.CustomAction.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Subjects;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using CameraCompanion.Cameras.CollectionChanges;
    using CameraCompanion.Devices.IOPorts;
    using CameraCompanion.Metadata.VirtualInputStateNotification;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Cameras;
    using System;
    using System.Reactive.Linq;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.ActionRules;

    [SingleInstance]
    internal class CustomActionService : ICustomActionService
    {
        /// <summary>
        /// Applies to each port change separately, so a fixed pulse of two changes can take up to
        /// twice this long.
        /// </summary>
        private readonly TimeSpan customActionInvocationTimeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Guards the dictionary, which is reached both from subscriber calls and from notifier
        /// callbacks.
        /// </summary>
        private readonly object customActionSubjectsLock = new object();
        private readonly IDictionary<CustomKey, BehaviorSubject<CustomActionNotification>> subjects = new Dictionary<CustomKey, BehaviorSubject<CustomActionNotification>>();
        private readonly IActionRuleCache actionRuleCache;
        private readonly IVirtualInputService virtualInputService;
        private readonly ICameraService cameraService;

        public CustomActionService(IActionRuleCache actionRuleCache, IVirtualInputService virtualInputService, IVirtualInputStateChangedNotifier virtualInputStateChangedNotifier, ICameraCollectionChangeNotifier cameraCollectionChangeNotifier, ICameraService cameraService)
        {
            this.actionRuleCache = actionRuleCache;
            this.virtualInputService = virtualInputService;
            this.cameraService = cameraService;

            // These subscriptions are how the dictionary is kept current: state changes feed the
            // streams, and removals clean them up.
            virtualInputStateChangedNotifier.VirtualInputChanged.Subscribe(HandleVirtualInputStateChanged);
            cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(notification => notification.Action == CameraCollectionChangeAction.Removed)
                .Subscribe(notification => HandleCamerasRemoved(notification.Cameras));
        }

        /// <summary>
        /// Returns the shared subject itself, so every caller for the same pair gets the same
        /// stream and a new subscriber at once receives the latest state, or Unknown if none has
        /// arrived yet.
        /// </summary>
        public IObservable<CustomActionNotification> CustomActionStateChanged(string serialNumber, uint port)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.Requires(port != 0);
            return GetSubject(serialNumber, port);
        }

        public async Task<IEnumerable<ActionRule>> GetCustomActionsAsync(Device device)
        {
            Parameter.RequiresNotNull(device);
            var actionRules = await actionRuleCache.GetActionRulesAsync(device.SerialNumber);

            // The filter is deferred and runs each time the result is enumerated.
            return actionRules.Where(ar => ar.IsCustomAction());
        }

        public async Task<bool> TriggerCustomActionAsync(Device device, uint virtualPort, CustomActionType inputType, PortState currentState)
        {
            Parameter.RequiresNotNull(device);
            // A fixed action is a pulse, so the caller's current state plays no part.
            if (inputType == CustomActionType.Fixed)
            {
                return await PulseFixedCustomActionAsync(device, virtualPort);
            }

            // Toggling inverts the caller's view of the port: Active becomes Inactive, while
            // Inactive or Unknown becomes Active.
            var virtualPortState = currentState == PortState.Active ? PortState.Inactive : PortState.Active;

            return await ChangeVirtualPortStateAsync(device, virtualPort, virtualPortState);
        }

        private async Task<bool> PulseFixedCustomActionAsync(Device device, uint virtualPort)
        {
            // The && short-circuits: if activation returns false, the port is not set back to
            // Inactive and false is returned.
            return await ChangeVirtualPortStateAsync(device, virtualPort, PortState.Active) && await ChangeVirtualPortStateAsync(device, virtualPort, PortState.Inactive);
        }

        private BehaviorSubject<CustomActionNotification> GetSubject(string serialNumber, uint port)
        {
            lock (customActionSubjectsLock)
            {
                var key = new CustomKey(serialNumber, port);

                // The initial Unknown value means subscribers always get a value, even before the
                // device has reported the port.
                if (!subjects.TryGetValue(key, out var subject))
                {
                    subject = new BehaviorSubject<CustomActionNotification>(new CustomActionNotification(serialNumber, port, PortState.Unknown));
                    subjects[key] = subject;
                }

                return subject;
            }
        }

        private async Task<bool> ChangeVirtualPortStateAsync(Device device, uint virtualPort, PortState state)
        {
            // A fresh source per call starts the timeout at this call, and disposing it releases
            // its timer.
            using (var cts = new System.Threading.CancellationTokenSource(customActionInvocationTimeout))
            {
                try
                {
                    await virtualInputService.ChangeVirtualPortStateAsync(device, virtualPort, state, cts.Token);
                    return true;
                }
                catch (VapixException ex)
                {
                    // Only Vapix errors and cancellations are turned into false; any other
                    // exception reaches the caller.
                    Log.Warn($"Trigger custom action with port {virtualPort} failed on device: {device}. Error {ex}");
                    return false;
                }
                catch (System.OperationCanceledException)
                {
                    Log.Warn($"Trigger custom action with port {virtualPort} timed out on device: {device}.");
                    return false;
                }
            }
        }

        private void HandleCamerasRemoved(IEnumerable<Camera> cameras)
        {
            foreach (var camera in cameras)
            {
                var remainingGroupCameras = cameraService.GetCamerasForDevice(camera.SerialNumber);
                // Several cameras can share one serial number, so streams are kept until the last
                // of them is gone.
                if (!remainingGroupCameras.Any())
                {
                    DisposeCustomActionSubjects(camera);
                }
            }
        }

        private void DisposeCustomActionSubjects(Camera camera)
        {
            lock (customActionSubjectsLock)
            {
                // ToArray takes a snapshot first, because removing entries while enumerating the
                // dictionary itself would throw.
                foreach (var kvp in subjects.Where(kvp => kvp.Key.SerialNumber == camera.SerialNumber).ToArray())
                {
                    kvp.Value.Dispose();
                    // Removes the pair only when both key and value match, which holds here since
                    // the pair was read from the dictionary.
                    subjects.Remove(kvp);
                }
            }
        }

        private void HandleVirtualInputStateChanged(VirtualInputNotification virtualInputNotification)
        {
            // Creates the subject if nobody has subscribed yet, so a later subscriber still sees
            // this state.
            var subject = GetSubject(virtualInputNotification.SerialNumber, virtualInputNotification.VirtualPort);
            subject.OnNext(new CustomActionNotification(virtualInputNotification));
        }

        /// <summary>
        /// Dictionary key that treats two instances as equal when serial number and port match.
        /// </summary>
        private class CustomKey
        {
            public CustomKey(string serialNumber, uint virtualPort)
            {
                Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
                SerialNumber = serialNumber;
                VirtualPort = virtualPort;
            }

            public string SerialNumber { get; }
            
            private uint VirtualPort { get; }

            public override int GetHashCode()
            {
                // The serial number hash is multiplied by 397 before being XORed with the port; *
                // binds tighter than ^.
                return SerialNumber.GetHashCode() * 397 ^ (int)VirtualPort;
            }

            public override bool Equals(object obj)
            {
                // String equality here is ordinal and case-sensitive, so serial numbers differing
                // only in case map to separate streams.
                return obj is CustomKey key && key.SerialNumber.Equals(SerialNumber) && key.VirtualPort == VirtualPort;
            }
        }
    }
}
