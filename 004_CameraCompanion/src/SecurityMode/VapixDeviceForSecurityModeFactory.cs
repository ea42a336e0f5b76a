/*
 * Builds a VapixDevice for one connection in a chosen scheme, taking the HTTP or HTTPS port from
 * the connection's security mode info regardless of which mode that info prefers.
 */
using System.Net;
using Axis.Vapix;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.SecurityMode
{
    internal class VapixDeviceForSecurityModeFactory : IVapixDeviceForSecurityModeFactory
    {
        public VapixDevice CreateHttpVapixDevice(ConnectionInfo connectionInfo, NetworkCredential credentials)
        {
            // The stored uint port is cast to int for the constructor.
            return new VapixDevice(connectionInfo.Address, (int)connectionInfo.SecurityModeInfo.HttpPort,
                credentials, VapixSecurityMode.HTTP);
        }

        public VapixDevice CreateHttpsVapixDevice(ConnectionInfo connectionInfo, NetworkCredential credentials)
        {
            return new VapixDevice(connectionInfo.Address, (int)connectionInfo.SecurityModeInfo.HttpsPort,
                credentials, VapixSecurityMode.HTTPS);
        }
    }
}
