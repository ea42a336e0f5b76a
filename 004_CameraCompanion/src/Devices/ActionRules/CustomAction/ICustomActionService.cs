/*
 * Lists a device's custom actions as action rules, triggers one for a port from its current state,
 * and streams state changes per serial number and port.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Devices.ActionRules.CustomAction
{
    public interface ICustomActionService
    {
        Task<IEnumerable<ActionRule>> GetCustomActionsAsync(Device device);

        Task<bool> TriggerCustomActionAsync(Device device, uint port, CustomActionType inputType, IOPorts.PortState currentState);

        System.IObservable<CustomActionNotification> CustomActionStateChanged(string serialNumber, uint port);
    }

    /// <summary>
    /// Unknown is declared first, so it is the default value 0.
    /// </summary>
    public enum CustomActionType
    {
        Unknown,
        Fixed,
        Unlimited
    }
}
