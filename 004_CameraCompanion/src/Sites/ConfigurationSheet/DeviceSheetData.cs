/*
 * Mutable container of configuration groups for a device sheet. The list starts empty and callers
 * fill it in place.
 */
using System.Collections.Generic;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    public class DeviceSheetData
    {
        public DeviceSheetData()
        {
            ConfigurationGroups = new List<ConfigurationGroupData>();
        }

        public IList<ConfigurationGroupData> ConfigurationGroups { get; }
    }
}
