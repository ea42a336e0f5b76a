/*
 * Returns a new VapixDevice that keeps the source's address, port, security mode and network
 * interface but uses the given credentials instead.
 */
using System.Net;
using Axis.Vapix;

namespace CameraCompanion.Devices
{
    public static class VapixDeviceExtensions
    {
        public static VapixDevice With(
            this VapixDevice source,
            NetworkCredential credentials)
        {
            return new VapixDevice(
                source.Address,
                source.Port,
                credentials,
                source.SecurityMode,
                source.NetworkInterfaceId);
        }
    }
}
