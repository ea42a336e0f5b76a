
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="SsdpCameraSearchInfo"/> that its callers use.
    /// </summary>
    public interface ISsdpSearchInfo
    {
        string Service { get; }

        DeviceType ValidDeviceType { get; }
    }
}
