/*
 * Switches a virtual input port on a device between active and inactive by handing the request to
 * the action rule client wrapper. It checks the arguments and logs the change, then returns the
 * wrapper's task without awaiting it.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.IOPorts;
using CameraCompanion.Wrappers.Vapix.ActionRules;

namespace CameraCompanion.Devices.ActionRules.CustomAction.Private
{
    internal class VirtualInputService : IVirtualInputService
    {
        private readonly IActionRuleClientWrapper actionRuleClientWrapper;

        public VirtualInputService(IActionRuleClientWrapper actionRuleClientWrapper)
        {
            this.actionRuleClientWrapper = actionRuleClientWrapper;
        }

        public Task ChangeVirtualPortStateAsync(Device device, uint virtualPort, PortState desiredState, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            // Indeterminate is refused because the wrapper call below accepts only a true or false
            // state.
            Parameter.Requires(desiredState != PortState.Indeterminate);

            Log.Info($"Changing virtual port {virtualPort} state to {desiredState} on {device}");
            // The state is reduced to a flag: Active becomes true and every other allowed state
            // becomes false. The returned task is the wrapper's own, so its exceptions reach the
            // caller.
            return actionRuleClientWrapper.ChangeVirtualInputStateAsync(device, virtualPort, desiredState == PortState.Active, ct);
        }
    }
}
