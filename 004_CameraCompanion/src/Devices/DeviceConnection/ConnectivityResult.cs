/*
 * Ok is declared first, so the default value of this enum means success.
 */
namespace CameraCompanion.Devices.DeviceConnection
{
    public enum ConnectivityResult
    {
        Ok,
        InvalidCredentials,
        UntrustedCertificate,
        NoContact
    }
}
