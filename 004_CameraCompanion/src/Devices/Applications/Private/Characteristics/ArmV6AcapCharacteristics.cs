/*
 * Bundles Remote Access ACAP version 1.24 from a fixed package file, which it shares with
 * ArmV7AcapCharacteristics. It reports support when the embedded development version is at least
 * 1.4.
 */
using System;

namespace CameraCompanion.Devices.Applications.Private.Characteristics
{
    internal class ArmV6AcapCharacteristics : AcapCharacteristics
    {
        private const string ArmAcapFileName = "RemoteAccess_1_24_ARM-A5S.eap";
        /// <summary>
        /// Compared as a double, so 1.35 counts as below 1.4, while 1.4 and 1.5 pass.
        /// </summary>
        private const double MinimumEmbeddedDevelopmentVersion = 1.4;

        public ArmV6AcapCharacteristics(double embeddedDevelopmentVersion)
            : base(embeddedDevelopmentVersion)
        {
        }

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 24);

        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= MinimumEmbeddedDevelopmentVersion;

        internal override string RemoteAccessFileName => ArmAcapFileName;
    }
}
