/*
 * Holds the ACAP application name and the supported architecture names (armv6, armv7, armv7hf,
 * mips and cris) as compile-time string constants.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    internal static class AcapConstants
    {
        public const string ApplicationName = "RemoteAccess";
        public const string ArmV6Architecture = "armv6";
        public const string ArmV7Architecture = "armv7";
        public const string ArmV7HfArchitecture = "armv7hf";
        public const string MipsArchitecture = "mips";
        public const string CrisArchitecture = "cris";
    }
}
