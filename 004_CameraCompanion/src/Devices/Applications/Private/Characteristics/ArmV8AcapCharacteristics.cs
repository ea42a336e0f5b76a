/*
 * Bundles Remote Access ACAP version 1.24 from its own package file. It reports support when the
 * embedded development version is at least 2.160, the highest threshold among these
 * characteristics.
 */
using System;

namespace CameraCompanion.Devices.Applications.Private.Characteristics
{
    internal class ArmV8AcapCharacteristics : AcapCharacteristics
    {
        private const string ArmAcapFileName = "RemoteAccess_1_24_ARM-S5L.eap";
        /// <summary>
        /// As a double 2.160 equals 2.16, so 2.16 passes, 2.15 does not, and 2.2 passes because 2.2
        /// is larger than 2.16.
        /// </summary>
        private const double MinimumEmbeddedDevelopmentVersion = 2.160;

        public ArmV8AcapCharacteristics(double embeddedDevelopmentVersion)
            : base(embeddedDevelopmentVersion)
        {
        }

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 24);

        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= MinimumEmbeddedDevelopmentVersion;

        internal override string RemoteAccessFileName => ArmAcapFileName;
    }
}
