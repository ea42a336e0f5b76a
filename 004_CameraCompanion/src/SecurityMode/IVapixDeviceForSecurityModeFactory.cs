/*
 * Creates VapixDevice instances from connection info and credentials, with one method for HTTP and
 * one for HTTPS.
 */
using System.Net;
using Axis.Vapix;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.SecurityMode;

public interface IVapixDeviceForSecurityModeFactory
{
    VapixDevice CreateHttpVapixDevice(ConnectionInfo connectionInfo, NetworkCredential credentials);
    VapixDevice CreateHttpsVapixDevice(ConnectionInfo connectionInfo, NetworkCredential credentials);
}
