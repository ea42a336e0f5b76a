/*
 * Answers whether a device offers an API at or above a minimum version. ApiOverride gets the first
 * say, based on firmware version and product type. Only when it declines does the answer come from
 * the stored API list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Api.Private
{
	internal sealed class ApiDescriptions : IApiDescriptions
	{
		private readonly IEnumerable<Api> apiList;

		private readonly string firmwareVersion;

		private readonly CameraCompanion.Devices.ProductInfo.ProductType productType;

		public ApiDescriptions (IEnumerable<Api> apiList, string firmwareVersion, CameraCompanion.Devices.ProductInfo.ProductType productType)
		{
			Parameter.RequiresNotNull (apiList);
			Parameter.RequiresNotNullOrWhiteSpace (firmwareVersion);
			this.apiList = apiList;
			this.firmwareVersion = firmwareVersion;
			this.productType = productType;
		}

		public bool HasApi (string apiKey, Version minVersion)
		{
			var overridden = false;
			if (ApiOverride.ShouldBeOverridden (apiKey, firmwareVersion, productType, out overridden))
				return overridden;
			
			// A null minVersion matches any version of the id; for example, a stored 1.2 passes
			// minVersion 1.0 but fails minVersion 1.3.
			return apiList.Contains (api => api.Id == apiKey && (minVersion == null || api.Version >= minVersion));
		}
	}
}
