/*
 * Holds the device discovery timeout used by login as a read-only integer number of seconds, 45 by
 * default.
 */
using System;
using CameraCompanion.LogIn.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class DiscoveryTimeout : ApplicationReadOnlySetting<int>, IDiscoveryTimeoutSetting
    {
        public DiscoveryTimeout() : base(45)
        {
        }

        /// <summary>
        /// Converted on every read, so the default of 45 gives a 45-second TimeSpan.
        /// </summary>
        public TimeSpan Timeout => TimeSpan.FromSeconds(Value);
    }
}
