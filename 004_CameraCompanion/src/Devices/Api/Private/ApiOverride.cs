/*
 * Decides whether one fixed rule applies to a given API key, product type and firmware, and
 * reports the API availability that rule assigns. The rule is built fresh on every call. It
 * matches only when key and product type are equal and the firmware starts with the rule's prefix.
 */
using System;
using CameraCompanion.Devices.ProductInfo;
namespace CameraCompanion.Devices.Api.Private
{
    internal class ApiOverride
    {
        private class OverriddenInfo
        {
            public OverriddenInfo(string apiKey, string firmware, ProductType productType, bool hasApi)
            {
                ApiKey = apiKey;
                Firmware = firmware;
                ProductType = productType;
                HasApi = hasApi;
            }

            public string ApiKey { get; }
            public string Firmware { get; }
            public ProductType ProductType { get; }
            public bool HasApi { get; }
        }

        /// <summary>
        /// hasApi is set from the rule even when the method returns false, so it is only meaningful
        /// on true. Firmware is a case-insensitive prefix test: "9.40.1" matches "9.40", but so
        /// does "9.401". firmware must not be null.
        /// </summary>
        public static bool ShouldBeOverridden(string apiKey, string firmware, ProductType productType, out bool hasApi)
        {
            var overriddenApi = GetOverride();
            hasApi = overriddenApi.HasApi;

            if (overriddenApi.ApiKey == apiKey &&
                overriddenApi.ProductType == productType &&
                firmware.StartsWith(overriddenApi.Firmware, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        private static OverriddenInfo GetOverride()
        {
            return new OverriddenInfo("disk-management", "9.40", ProductType.PritaRo, false);
        }
    }
}
