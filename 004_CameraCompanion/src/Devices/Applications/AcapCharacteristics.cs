/*
 * Describes a device's support for application packages. Subclasses supply the bundled
 * remote-access version, support flag and file name, and the embedded development version decides
 * whether the newer application listing API may be used.
 */
namespace CameraCompanion.Devices.Applications
{
    using System;
    using Axis.Core.Contracts;

    public abstract class AcapCharacteristics
    {
        private const double SupportedEmbeddedVersionToListApplicationsV2 = 1.2;

        public abstract System.Version BundledRemoteAccessApplicationVersion { get; }
        internal abstract bool SupportsRemoteAccessAcap { get; }
        internal abstract string RemoteAccessFileName { get; }
        internal double EmbeddedDevelopmentVersion { get; }

        /// <summary>
        /// The default rule gives true from 1.2 upward, so 1.2 or 3.0 yields true and 1.1 yields
        /// false. The parameterless constructor leaves the version at 0, so those instances report
        /// false unless a subclass overrides this.
        /// </summary>
        internal virtual bool CanListV2Applications => this.EmbeddedDevelopmentVersion >= SupportedEmbeddedVersionToListApplicationsV2;

        protected AcapCharacteristics(double embeddedDevelopmentVersion)
        {
            // Negative versions are rejected, while zero is accepted.
            Parameter.Requires(embeddedDevelopmentVersion >= 0, "Embedded development version must not be negative");
            this.EmbeddedDevelopmentVersion = embeddedDevelopmentVersion;
        }

        protected AcapCharacteristics()
        {
            this.EmbeddedDevelopmentVersion = 0;
        }
    }
}
