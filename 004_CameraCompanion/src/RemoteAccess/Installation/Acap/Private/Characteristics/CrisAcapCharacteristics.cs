using System;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private.Characteristics
{
    /// <summary>
    /// This class represents the characteristics of an cris device, it contains
    /// information about the bundled RemoteAccess version included in CC and if this
    /// type of device can support remote access.
    /// </summary>
    internal class CrisAcapCharacteristics : AcapCharacteristics
    {
        /// <summary>
        /// CRIS devices need version 1.2 or higher, the same threshold the base class uses for
        /// version 2 listing.
        /// </summary>
        private const double SupportedCrisEmbeddedVersion = 1.2;
        private const string CrisAcapFileName = "RemoteAccess_1_16_CRISv32.eap";

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 15);

        public CrisAcapCharacteristics(double embeddedDevelopmentVersion) :
            base(embeddedDevelopmentVersion)
        {
        }

        /// <summary>
        /// For example, 1.1 gives false and 1.2 gives true.
        /// </summary>
        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= SupportedCrisEmbeddedVersion;

        internal override string RemoteAccessFileName => CrisAcapFileName;
    }
}
