/*
 * Holds the wire strings as consts so enum attributes can use them.
 */
namespace NorraRia.Inventory.Devices.Private
{
    internal class NetworkStatusConstants
    {
        public const string Connected = "connected";
        public const string Disconnected = "disconnected";
    }
}
