/*
 * Reads a device's system-ready status from metadata events and reports it to the system ready
 * mediator as a ready flag, keyed by serial number. Events on other topics are skipped silently,
 * and a missing ready value is logged and skipped.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Metadata.Private;

namespace CameraCompanion.Metadata.SystemReady.Private
{
    [SingleInstance]
    internal class SystemReadyEventProcessor : IMetaDataEventProcessor
    {
        private const string SystemReadyEventTopic = "tns1:Device/tnsaxis:Status/SystemReady";
        private const string ReadyKey = "ready";
        private const string Ready = "1";
        private readonly ISystemReadyMediator systemReadyMediator;

        public SystemReadyEventProcessor(ISystemReadyMediator systemReadyMediator)
        {
            this.systemReadyMediator = systemReadyMediator;
        }

        public void ProcessEvent(MetadataEvent metadataEvent)
        {
            Parameter.RequiresNotNull(metadataEvent);

            if (metadataEvent.Topic.Contains(SystemReadyEventTopic))
            {
                if (!metadataEvent.TryParseDataValue(ReadyKey, out string strValue))
                {
                    Log.Warn($"Failed to parse ready value from device: {metadataEvent.SerialNumber}");
                    return;
                }

                // The comparison is exact and case-sensitive: only "1" means ready, so "0" or any
                // other value reports not ready.
                systemReadyMediator.NotifySystemReadyChanged(metadataEvent.SerialNumber,
                    strValue.Equals(Ready));
            }
        }
    }
}
