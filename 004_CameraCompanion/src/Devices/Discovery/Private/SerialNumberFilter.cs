/*
 * Applies a configured allow-list of serial numbers to discovery. The setting is read again on
 * every call.
 */
using System.Linq;
using Axis.Core.DependencyInjection;
using Common.Settings;

namespace CameraCompanion.Devices.Discovery.Private
{
    [SingleInstance]
    internal sealed class SerialNumberFilter : ISerialNumberFilter
    {
        private readonly ISerialNumberFilterListSetting serialNumberFilterListSetting;

        public SerialNumberFilter(ISerialNumberFilterListSetting serialNumberFilterListSetting)
        {
            this.serialNumberFilterListSetting = serialNumberFilterListSetting;
        }

        public bool IsFiltered(string serialNumber)
        {
            // An empty list filters nothing. With the list {"A","B"}, "C" is filtered out and "A"
            // is kept.
            return serialNumberFilterListSetting.Value.List.Any() &&
                   !serialNumberFilterListSetting.Value.List.Contains(serialNumber);
        } 
    }
}
