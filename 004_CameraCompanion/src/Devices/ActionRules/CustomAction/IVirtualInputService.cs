/*
 * Sets a virtual port on a device to a given state, asynchronously and cancellably.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.ActionRules.CustomAction
{
    public interface IVirtualInputService
    {
        Task ChangeVirtualPortStateAsync(Device device, uint virtualPort, IOPorts.PortState state, CancellationToken ct);
    }
}
