/*
 * Immutable in-memory record of a camera reached over the internet, holding its identity, video
 * source, manual, local and external addresses with their ports, HTTPS settings and links.
 */
using System.Collections.Generic;
using System.Net;

using Axis.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Models
{
	#region Helpers

	public class InternetCamera
	{
		#region Construction

		public InternetCamera(
			string serialNumber,
			string name,
			uint videoSource, string manualAddress, uint manualPort,
			HttpsConfiguration httpsConfiguration,
			string hostName,
			IPAddress localAddress, uint? localPort,
			IPAddress externalAddress, uint? externalPort,
			IReadOnlyList<CameraLink> cameraLinks)
		{
			// Serial number, name and manual address are checked for blank text, and the HTTPS
			// settings and link list for null; host name and the local and external addresses and
			// ports are not checked and may be null.
			Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
			Parameter.RequiresNotNullOrWhiteSpace(name);
			Parameter.RequiresNotNullOrWhiteSpace(manualAddress);
			Parameter.RequiresNotNull(httpsConfiguration);
			Parameter.RequiresNotNull(cameraLinks);
			
			SerialNumber = serialNumber;
			Name = name;
			VideoSource = videoSource;
			HostName = hostName;
			LocalAddress = localAddress;
			LocalPort = localPort;
			HttpsConfiguration = httpsConfiguration;
			ExternalAddress = externalAddress;
			ExternalPort = externalPort;
			CameraLinks = cameraLinks;

			ManualAddress = manualAddress;

			// A manual port of 0 means unset and becomes 80; any other value, for example 8080, is
			// kept as given.
			ManualPort = manualPort == 0 ? 80 : manualPort;
		}

		#endregion

		#region Properties

		public string SerialNumber { get; }
		
		public string Name { get; }

		public uint VideoSource { get; }

		public string HostName { get; }

		public IPAddress LocalAddress { get; }

		public uint? LocalPort { get; }

		public IPAddress ExternalAddress { get; }

		public uint? ExternalPort { get; }

		public IReadOnlyList<CameraLink> CameraLinks { get; }

		public string ManualAddress { get; }

		public uint ManualPort { get; }

		public HttpsConfiguration HttpsConfiguration { get; }

		#endregion
	}

	#endregion
}
