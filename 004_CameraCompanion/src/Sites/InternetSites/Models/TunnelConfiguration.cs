/*
 * Immutable JSON tunnel settings with HTTP and HTTPS ports and a thumbprint; Json.NET requires all
 * three properties to be present, and the thumbprint is written under the name PublicKey.
 */
using Newtonsoft.Json;

namespace CameraCompanion.Sites.InternetSites.Models
{
	[JsonObject]
	public class TunnelConfiguration
	{
		#region Construction

		public TunnelConfiguration(uint httpPort, uint httpsPort, string thumbprint)
		{
			HttpPort = httpPort;
			HttpsPort = httpsPort;
			Thumbprint = thumbprint;
		}

		#endregion

		#region Properties

		[JsonProperty(Required = Required.Always)]
		public uint HttpPort { get; }

		[JsonProperty(Required = Required.Always)]
		public uint HttpsPort { get; }

		[JsonProperty("PublicKey", Required = Required.Always)]
		public string Thumbprint { get; }

		#endregion
	}
}
