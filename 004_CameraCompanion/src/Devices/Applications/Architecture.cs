/*
 * Processor architectures a device may report. Unknown comes first, so it is the default value.
 */
namespace CameraCompanion.Devices.Applications
{
    public enum Architecture
    {
        Unknown,
        ArmV6,
        ArmV7,
        ArmV7HF,
        Mips,
        Cris
    }
}
