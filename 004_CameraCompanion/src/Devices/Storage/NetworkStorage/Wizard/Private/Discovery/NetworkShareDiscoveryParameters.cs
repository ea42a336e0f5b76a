/*
 * Bundles two callbacks and a flag for network share discovery into an object whose values cannot
 * change after construction.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery
{
    using System;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;

    internal class NetworkShareDiscoveryParameters
    {
        public NetworkShareDiscoveryParameters(
            Func<Task> navigateTriggeredAction,
            Action deviceFoundAction,
            bool someCamerasRequireAcr)
        {
            // Both callbacks are checked before any assignment, so no instance can hold a null
            // action.
            Parameter.RequiresNotNull(navigateTriggeredAction);
            Parameter.RequiresNotNull(deviceFoundAction);

            NavigateTriggeredAction = navigateTriggeredAction;
            DeviceFoundAction = deviceFoundAction;
            SomeCamerasRequireAcr = someCamerasRequireAcr;
        }

        /// <summary>
        /// Returns a Task, unlike DeviceFoundAction, so callers can await it.
        /// </summary>
        public Func<Task> NavigateTriggeredAction { get; }

        public Action DeviceFoundAction { get; }

        public bool SomeCamerasRequireAcr { get; }
    }
}
