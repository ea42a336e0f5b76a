/*
 * Device type names, as described for DeviceDto.DeviceType.
 */
namespace NorraRia.Inventory.Devices.Private
{
    internal class DeviceTypeConstants
    {
        public const string NetworkCamera = "Network Camera";
        public const string DoorStation = "Network Video Door Station";
    }
}
