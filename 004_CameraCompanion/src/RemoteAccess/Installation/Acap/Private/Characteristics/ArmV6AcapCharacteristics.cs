using System;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private.Characteristics
{
    /// <summary>
    /// This class represents the characteristics of an ARMv6 device, it contains
    /// information about the bundled RemoteAccess version included in CC and if this
    /// type of device can support remote access.
    /// </summary>
    internal class ArmV6AcapCharacteristics : AcapCharacteristics
    {
        /// <summary>
        /// ARMv6 and plain ARMv7 use the same package file.
        /// </summary>
        private const string ArmAcapFileName = "RemoteAccess_1_16_ARM-A5S.eap";
        /// <summary>
        /// ARMv6 needs version 1.4 or higher, which is stricter than the 1.3 used for ARMv7.
        /// </summary>
        private const double MinimumEmbeddedDevelopmentVersion = 1.4;

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 15);

        public ArmV6AcapCharacteristics(double embeddedDevelopmentVersion) : base(embeddedDevelopmentVersion)
        {
        }

        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= MinimumEmbeddedDevelopmentVersion;

        internal override string RemoteAccessFileName => ArmAcapFileName;
    }
}
