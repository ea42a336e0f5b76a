/*
 * Characteristics for a device whose architecture is not known: the bundled version is 0.0, remote
 * access is unsupported, and reading the file name throws NotSupportedException.
 */
using System;

namespace CameraCompanion.Devices.Applications.Private.Characteristics
{
	internal class UnknownArchitectureCharacteristics : AcapCharacteristics
	{
		public override Version BundledRemoteAccessApplicationVersion => new Version ();

		internal override bool SupportsRemoteAccessAcap => false;

		internal override string RemoteAccessFileName => throw new NotSupportedException ("Unknow device, no remote acap exists");
	}
}
