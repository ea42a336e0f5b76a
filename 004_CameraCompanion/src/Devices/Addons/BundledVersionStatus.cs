/*
 * Outcomes of comparing a bundled add-on version with the version installed on a device.
 */
namespace CameraCompanion.Devices.Addons
{
    public enum BundledVersionStatus
    {
        ClientOutOfDate,
        SameAsInstalled,
        OlderThanInstalled,
        NewerThanInstalled,
        NoneInstalled
    }
}
