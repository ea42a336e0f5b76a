/*
 * Resolves the cloud API base address once from the environment setting: an absolute URI is used
 * as given without a trailing slash, "prod" and "beta" pick fixed addresses case-insensitively,
 * and any other value is inserted into the custom development address.
 */
using System;
using NorraRia.Internal;
using Axis.Core.DependencyInjection;
using CameraCompanion.Settings;

namespace CameraCompanion.NorraRia.Private
{
	[SingleInstance]
	internal class EnvironmentProvider : IEnvironmentProvider
	{
		private const string ProdEnvironment = "https://api.connect.axis.com";

		private const string BetaEnvironment = "https://api.beta.connect.axis.com";

		/// <summary>
		/// For example, a setting of "test" fills the placeholder and gives a host starting with
		/// api-test.
		/// </summary>
		private const string CustomEnvironment = "https://api-{0}.connect-dev.axis.com";

		public EnvironmentProvider(INorraRiaEnvironmentSetting norraRiaEnvironmentSetting)
		{
			var environment = norraRiaEnvironmentSetting.Value;

			// A full absolute address (for example a cloud on this machine) is the base address itself.
			BaseAddress = Uri.IsWellFormedUriString(environment, UriKind.Absolute) ? environment.TrimEnd('/')
				: environment.Equals("prod", StringComparison.OrdinalIgnoreCase) ? ProdEnvironment
				: environment.Equals("beta", StringComparison.OrdinalIgnoreCase) ? BetaEnvironment
				: CustomEnvironment.FormatInvariant(environment);
		}

		public string BaseAddress { get; }
	}
}
