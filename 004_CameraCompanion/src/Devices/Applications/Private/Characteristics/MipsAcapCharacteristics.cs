/*
 * Bundles Remote Access ACAP version 1.24 from its own package file. It reports support when the
 * embedded development version is at least 1.1, the lowest threshold among these characteristics.
 */
using System;

namespace CameraCompanion.Devices.Applications.Private.Characteristics
{
    internal class MipsAcapCharacteristics : AcapCharacteristics
    {
        /// <summary>
        /// Compared as a double, so 1.1 and 1.15 pass while 1.05 does not.
        /// </summary>
        private const double SupportedMipsEmbeddedVersion = 1.1;
        private const string MipsAcapFileName = "RemoteAccess_1_24_MIPS.eap";

        public MipsAcapCharacteristics(double embeddedDevelopmentVersion)
            : base(embeddedDevelopmentVersion)
        {
        }

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 24);

        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= SupportedMipsEmbeddedVersion;

        internal override string RemoteAccessFileName => MipsAcapFileName;
    }
}
