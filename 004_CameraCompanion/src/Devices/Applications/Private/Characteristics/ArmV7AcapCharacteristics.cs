/*
 * Bundles Remote Access ACAP version 1.24 from the same package file as ArmV6AcapCharacteristics.
 * It reports support when the embedded development version is at least 1.30.
 */
using System;

namespace CameraCompanion.Devices.Applications.Private.Characteristics
{
    internal class ArmV7AcapCharacteristics : AcapCharacteristics
    {
        private const string ArmAcapFileName = "RemoteAccess_1_24_ARM-A5S.eap";
        /// <summary>
        /// As a double 1.30 equals 1.3, so 1.3 itself passes and 1.25 does not.
        /// </summary>
        private const double MinimumEmbeddedDevelopmentVersion = 1.30;

        public ArmV7AcapCharacteristics(double embeddedDevelopmentVersion)
            : base(embeddedDevelopmentVersion)
        {
        }

        public override Version BundledRemoteAccessApplicationVersion { get; } = new Version(1, 24);

        internal override bool SupportsRemoteAccessAcap => EmbeddedDevelopmentVersion >= MinimumEmbeddedDevelopmentVersion;

        internal override string RemoteAccessFileName => ArmAcapFileName;
    }
}
