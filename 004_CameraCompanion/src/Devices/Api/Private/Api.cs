/*
 * Immutable pairing of an API id with its version; the constructor rejects a blank id or a null
 * version.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Api.Private
{
	internal sealed class Api
	{
		public Api(string id, System.Version version)
		{
			Parameter.RequiresNotNullOrWhiteSpace(id);
			Parameter.RequiresNotNull(version);
			Id = id;
			Version = version;
		}

		public string Id { get; }

		public System.Version Version { get; }
	}
}
