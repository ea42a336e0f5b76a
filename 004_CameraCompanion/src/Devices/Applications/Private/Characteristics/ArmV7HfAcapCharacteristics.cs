/*
 * Bundles Remote Access ACAP version 1.24 from its own package file. It reports support when the
 * embedded development version is at least 1.30, the same threshold as ArmV7AcapCharacteristics.
 */
using System;

namespace CameraCompanion.Devices.Applications.Private.Characteristics
{
    internal class ArmV7HfAcapCharacteristics : AcapCharacteristics
    {
        private const string ArmAcapFileName = "RemoteAccess_1_24_ARM-S2L.eap";
        /// <summary>
        /// As a double 1.30 equals 1.3, so 1.3 itself passes and 1.29 does not.
        /// </summary>
        private const double MinimumEmbeddedDevelopmentVersion = 1.30;

        public ArmV7HfAcapCharacteristics(double embeddedDevelopmentVersion)
            : base(embeddedDevelopmentVersion)
        {
        }

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 24);

        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= MinimumEmbeddedDevelopmentVersion;

        internal override string RemoteAccessFileName => ArmAcapFileName;
    }
}
