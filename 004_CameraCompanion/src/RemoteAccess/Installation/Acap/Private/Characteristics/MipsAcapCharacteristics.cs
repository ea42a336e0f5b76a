using System;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private.Characteristics
{
    /// <summary>
    /// This class represents the characteristics of a MIPS device, it contains
    /// information about the bundled RemoteAccess version included in CC and if this
    /// type of device can support remote access.
    /// </summary>
    internal class MipsAcapCharacteristics : AcapCharacteristics
    {
        /// <summary>
        /// MIPS has the lowest threshold of all the architectures here: version 1.1 or higher.
        /// </summary>
        private const double SupportedMipsEmbeddedVersion = 1.1;
        private const string MipsAcapFileName = "RemoteAccess_1_16_MIPS.eap";

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 15);

        public MipsAcapCharacteristics(double embeddedDevelopmentVersion) :
            base(embeddedDevelopmentVersion)
        {
        }

        /// <summary>
        /// For example, 1.0 gives false and 1.1 gives true.
        /// </summary>
        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= SupportedMipsEmbeddedVersion;

        internal override string RemoteAccessFileName => MipsAcapFileName;
    }
}
