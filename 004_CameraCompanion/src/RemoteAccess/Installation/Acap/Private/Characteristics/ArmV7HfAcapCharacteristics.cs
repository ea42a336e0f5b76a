using System;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private.Characteristics
{
    /// <summary>
    /// This class represents the characteristics of an ARMv7HF device, it contains
    /// information about the bundled RemoteAccess version included in CC and if this
    /// type of device can support remote access.
    /// </summary>
    internal class ArmV7HfAcapCharacteristics : AcapCharacteristics
    {
        /// <summary>
        /// The package file name carries 1_16 while the bundled version below is 1.15. Each is used
        /// on its own, so changing one does not change the other.
        /// </summary>
        private const string ArmAcapFileName = "RemoteAccess_1_16_ARM-S2L.eap";
        private const double MinimumEmbeddedDevelopmentVersion = 1.3;

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 15);

        public ArmV7HfAcapCharacteristics(double embeddembeddedDevelopmentVersion) : base(embeddembeddedDevelopmentVersion)
        {
        }

        /// <summary>
        /// ARMv7HF devices need embedded development version 1.3 or higher. For example, 1.2 gives
        /// false and 1.3 gives true.
        /// </summary>
        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= MinimumEmbeddedDevelopmentVersion;

        internal override string RemoteAccessFileName => ArmAcapFileName;
    }
}
