/*
 * Bundles Remote Access ACAP version 1.24 from its own package file. It reports support when the
 * embedded development version is at least 1.2.
 */
using System;

namespace CameraCompanion.Devices.Applications.Private.Characteristics
{
    internal class CrisAcapCharacteristics : AcapCharacteristics
    {
        /// <summary>
        /// Compared as a double, so 1.2 and 1.25 pass while 1.15 does not.
        /// </summary>
        private const double SupportedCrisEmbeddedVersion = 1.2;
        private const string CrisAcapFileName = "RemoteAccess_1_24_CRISv32.eap";

        public CrisAcapCharacteristics(double embeddedDevelopmentVersion)
            : base(embeddedDevelopmentVersion)
        {
        }

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 24);

        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= SupportedCrisEmbeddedVersion;

        internal override string RemoteAccessFileName => CrisAcapFileName;
    }
}
