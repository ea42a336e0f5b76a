/*
 * Exposes a read-only timeout span for system readiness.
 */
using System;

namespace CameraCompanion.Metadata.SystemReady
{
    public interface ISystemReadyTimeoutSetting
    {
        TimeSpan Timeout { get; }
    }
}
