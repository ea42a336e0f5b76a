using System;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private.Characteristics
{
    /// <summary>
    /// This class represents the characteristics of an ARMv7 device, it contains
    /// information about the bundled RemoteAccess version included in CC and if this
    /// type of device can support remote access.
    /// </summary>
    internal class ArmV7AcapCharacteristics : AcapCharacteristics
    {
        /// <summary>
        /// Plain ARMv7 uses the same package file as ARMv6, not the one used for ARMv7HF.
        /// </summary>
        private const string ArmAcapFileName = "RemoteAccess_1_16_ARM-A5S.eap";
        /// <summary>
        /// Plain ARMv7 needs version 1.3 or higher. For example, 1.25 gives false.
        /// </summary>
        private const double MinimumEmbeddedDevelopmentVersion = 1.3;

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 15);

        public ArmV7AcapCharacteristics(double embeddedDevelopmentVersion) : base(embeddedDevelopmentVersion)
        {
        }

        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= MinimumEmbeddedDevelopmentVersion;

        internal override string RemoteAccessFileName => ArmAcapFileName;
    }
}
