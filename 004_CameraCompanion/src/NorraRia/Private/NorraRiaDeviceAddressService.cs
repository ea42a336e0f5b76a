using System;
using Axis.Core.DependencyInjection;
using CameraCompanion.Settings;

namespace CameraCompanion.NorraRia.Private
{
	[SingleInstance]
	internal class NorraRiaDeviceAddressService : INorraRiaDeviceAddressService
	{
		private const string VapixServiceHostFormat = "vapix{0}{1}.connect{2}.axis.com";

		private readonly string vapixServiceHost;

		public NorraRiaDeviceAddressService(INorraRiaEnvironmentSetting norraRiaEnvironmentSetting)
		{
			var environment = norraRiaEnvironmentSetting.Value;

			// For "prod" this gives "vapix.prod.connect.axis.com"; for "test" it gives
			// "vapix-test.connect-dev.axis.com".
			// A full absolute address in the setting gives the devices the host of that address.
			vapixServiceHost = Uri.TryCreate(environment, UriKind.Absolute, out var address) ? address.Authority
				: IsProductionOrBeta(environment)
				? VapixServiceHostFormat.FormatInvariant(".", environment, string.Empty) //Default endpoint format
				: VapixServiceHostFormat.FormatInvariant("-", environment, "-dev"); //Custom dev endpoint
		}

		public bool IsNorraRiaAddress(string address)
		{
			// A substring match, so any address that contains the host counts, not only an exact
			// match.
			return address.Contains(vapixServiceHost);
		}

		public string GetDeviceAddress(string deviceId)
		{
			// Gives the host followed by the device id as a path, for example ".../ABC123",
			// without a scheme.
			return $"{vapixServiceHost}/{deviceId}";
		}

		private static bool IsProductionOrBeta(string environment)
		{
			return environment.Equals("prod", StringComparison.OrdinalIgnoreCase) ||
			       environment.Equals("beta", StringComparison.OrdinalIgnoreCase);
		}
	}
}
