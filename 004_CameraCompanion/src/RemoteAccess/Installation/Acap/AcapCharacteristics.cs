/*
 * Describes what a device supports for remote access installation, based on its architecture and
 * embedded development version. Subclasses supply the bundled application version, the support
 * flag and the package file name.
 */
using System;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    /// <summary>
    /// This class stores characteristics relevant for the remote access installer.
    /// </summary>
    public abstract class AcapCharacteristics
    {
        private const double SupportedEmbeddedVersionToListApplicationsV2 = 1.2;
        public abstract Version BundledRemoteAccessApplicationVersion { get; }
        internal abstract bool SupportsRemoteAccessAcap { get; }
        internal abstract string RemoteAccessFileName { get; }
        
        protected AcapCharacteristics(double embeddedDevelopmentVersion)
        {
            // Negative versions are rejected here. The parameterless constructor leaves the
            // version at 0.0 instead.
            Parameter.Requires(embeddedDevelopmentVersion >= 0, $"Embedded development version must not be negative");
            EmbeddedDevelopmentVersion = embeddedDevelopmentVersion;
        }
        
        protected AcapCharacteristics()
        {
            EmbeddedDevelopmentVersion = 0.0;
        }
        
        internal double EmbeddedDevelopmentVersion { get; }
        
        /// <summary>
        /// For example, versions 1.2 and 1.4 can list V2 applications, but 1.1 and the 0.0 default
        /// cannot.
        /// </summary>
        internal virtual bool CanListV2Applications => EmbeddedDevelopmentVersion >= SupportedEmbeddedVersionToListApplicationsV2;
    }
}
