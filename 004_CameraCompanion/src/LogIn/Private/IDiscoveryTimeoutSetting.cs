using System;
using Common.Settings;

namespace CameraCompanion.LogIn.Private
{
    /// <summary>
    /// Setting for how long discovery may search for a device when logging in.
    /// </summary>
    internal interface IDiscoveryTimeoutSetting : IReadSetting<int>, ISetting
    {
        /// <summary>
        /// The setting's integer value as a TimeSpan, giving the longest time discovery may search.
        /// </summary>
        TimeSpan Timeout { get; }
    }
}
