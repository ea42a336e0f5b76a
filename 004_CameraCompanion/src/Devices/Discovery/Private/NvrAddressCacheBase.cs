/*
 * A string-to-string address cache built on CacheBase. It lets subclasses choose which of a
 * device's addresses is the key and which is the value. Entries are written only for devices that
 * have both an IPv4 and an IPv6 address, and every key and value must be non-blank.
 */
using CameraCompanion.Configuration.Caching;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Discovery.Private
{
    internal abstract class NvrAddressCacheBase : CacheBase<string, string>, INvrAddressCacheBase
    {
        protected abstract string GetKey(DiscoveredDevice device);

        protected abstract string GetValue(DiscoveredDevice device);

        public void UpdateCache(string key, string value)
        {
            Parameter.RequiresNotNullOrWhiteSpace(value);
            Parameter.RequiresNotNullOrWhiteSpace(key);

            Log.Debug($"Updating NVR address cache, Key: {key}, Value: {value}");
            // The old entry is invalidated before the new value is stored, so the cache ends up
            // holding only the latest address for the key.
            InvalidateCachedValue(key);
            UpdateCachedValue(key, value);
        }

        public void UpdateCache(DiscoveredDevice device)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(device.Ipv4Address);

            // A device without an IPv6 address is skipped. Because the IPv4 address was already
            // checked, every stored pair maps between two real addresses.
            if (!String.IsNullOrEmpty(device.Ipv6Address))
            {
                UpdateCache(GetKey(device), GetValue(device));
            }
        }

        /// <summary>
        /// This hides the base method to add key validation. A call made through a CacheBase
        /// reference skips the check.
        /// </summary>
        public new void RemoveCachedValue(string key)
        {
            Parameter.RequiresNotNullOrWhiteSpace(key);
            base.RemoveCachedValue(key);
        }

        protected Task<string> GetAddressAsync(string key)
        {
            Parameter.RequiresNotNullOrWhiteSpace(key);
            return GetCachedValueAsync(key);
        }

        /// <summary>
        /// Supplies an empty string, not null, as the default value given to CacheBase.
        /// </summary>
        protected override string GetDefaultValue()
        {
            return String.Empty;
        }
    }
}
