/*
 * Lists chipset architectures, with a string constant for each known one; the constant for ArmV8
 * is aarch64, and Unknown, the default value 0, has none.
 */
namespace CameraCompanion.Devices.Chipset
{
    public enum Architecture
    {
        Unknown,
        ArmV5Tejl,
        ArmV6,
        ArmV7,
        /// <summary>
        /// ArmV7 and ArmV7Hf are distinct members with distinct strings.
        /// </summary>
        ArmV7Hf,
        ArmV8,
        Mips,
        Cris
    }

    internal static class ArchitectureConstants
    {
        public const string ArmV5TejlArchitecture = "armv5tejl";
        public const string ArmV6Architecture = "armv6";
        public const string ArmV7Architecture = "armv7";
        public const string ArmV7HfArchitecture = "armv7hf";
        public const string ArmV8Architecture = "aarch64";
        public const string MipsArchitecture = "mips";
        public const string CrisArchitecture = "cris";
    }
}
