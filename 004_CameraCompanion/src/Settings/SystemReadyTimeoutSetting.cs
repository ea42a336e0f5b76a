/*
 * Holds the system-ready timeout as a read-only integer number of seconds, 60 by default.
 */
using System;
using CameraCompanion.Metadata.SystemReady;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class SystemReadyTimeoutSetting : ApplicationReadOnlySetting<int>,ISystemReadyTimeoutSetting
    {
        public SystemReadyTimeoutSetting() : base(60)
        {
        }
        
        /// <summary>
        /// Converted on every read, so the default of 60 gives a one-minute TimeSpan.
        /// </summary>
        public TimeSpan Timeout => TimeSpan.FromSeconds(Value);
    }
}
