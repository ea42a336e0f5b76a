/*
 * Holds a device's HTTPS port and whether HTTPS is configured, built from the XML form, from
 * SecurityModeInfo or from raw values, and turned back into the XML form.
 */
using CameraCompanion.Settings.Models;

using Axis.Vapix;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Sites.InternetSites.Models
{
	#region Helpers

	public class HttpsConfiguration
	{
		#region Construction

		public HttpsConfiguration(HttpsConfigurationSerializable httpsConfiguration)
			: this(httpsConfiguration.Port, httpsConfiguration.IsConfigured)
		{
		}

		/// <summary>
		/// HTTPS counts as configured only when the security mode is SecureHttpAndHttps; the port
		/// is taken in every case.
		/// </summary>
		public HttpsConfiguration(SecurityModeInfo securityModeInfo)
			: this(securityModeInfo.HttpsPort, securityModeInfo.SecurityMode == VapixSecurityMode.SecureHttpAndHttps)
		{
		}

		public HttpsConfiguration(uint port, bool isConfigured)
		{
			Port = port;
			IsConfigured = isConfigured;
		}

		#endregion

		#region Operations

		public static HttpsConfiguration NotConfigured => new HttpsConfiguration(443u, false);

		public HttpsConfigurationSerializable ToSerializable() => new HttpsConfigurationSerializable(Port, IsConfigured);

		#endregion

		#region Properties

		/// <summary>
		/// Gets the value of the HTTPS port
		/// </summary>
		public uint Port { get; }

		/// <summary>
		/// Gets a flag that indicates whether HTTPS is configured on the device.
		/// </summary>
		public bool IsConfigured { get; }

		/// <summary>
		/// Bit 0x01 is always set and 0x02 is added when configured, so configured gives 3 and not
		/// configured gives 1.
		/// </summary>
		public SecurityModePolicies Policies => (SecurityModePolicies)((IsConfigured ? 0x02 : 0x01) | 0x01);

		public uint? ToNullablePort()
		{
			// When HTTPS is not configured, callers get no port, even though Port still holds a
			// value such as 443.
			return IsConfigured ? Port : (uint?)null;
		}

		#endregion
	}

	#endregion
}
