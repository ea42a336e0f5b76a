using System;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private.Characteristics
{
    /// <summary>
    /// This class represents the characteristics of an unknown architecture device. It will tell that the 
    /// BundledRemoteAccessApplicationVersion is empty and that remote access can't be supported on this architecture.
    /// </summary>
    internal class UnknownArchitectureCharacteristics : AcapCharacteristics
    {
        /// <summary>
        /// A new Version() is 0.0, which is lower than every bundled version.
        /// </summary>
        public override Version BundledRemoteAccessApplicationVersion => new Version();

        internal override bool SupportsRemoteAccessAcap => false;

        /// <summary>
        /// Throws when read. Callers must check SupportsRemoteAccessAcap first, and here it is
        /// always false.
        /// </summary>
        internal override string RemoteAccessFileName => throw new NotSupportedException("Unknow device, no remote acap exists");
    }
}
