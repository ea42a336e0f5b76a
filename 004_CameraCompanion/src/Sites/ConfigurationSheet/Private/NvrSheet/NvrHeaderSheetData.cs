/*
 * Builds the header sheet for recorders: a DeviceSheetData whose single group, titled like the
 * value group, lists the localized row labels. GetNvrHeader runs in the constructor, so each new
 * instance already holds that group. The labels match by position the values
 * NvrConfigurationSheetBuilder appends, so both lists must change together.
 */
using CameraCompanion.Properties;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet
{
    internal class NvrHeaderSheetData : DeviceSheetData
    {
        public NvrHeaderSheetData()
        {
            ConfigurationGroups.Add(GetNvrHeader());
        }

        private static ConfigurationGroupData GetNvrHeader()
        {
            return new ConfigurationGroupData(Resources.ConfigSheet_Recorder)
            {
                CategoryData =
                {
                    Resources.ConfigSheet_Name,
                    Resources.ConfigSheet_Ipv4Address,
                    Resources.ConfigSheet_Ipv6Address,
                    Resources.ConfigSheet_IPv6Enabled,
                    Resources.ConfigSheet_DHCP,
                    Resources.ConfigSheet_SerialNumber,
                    Resources.ConfigSheet_Firmware,
                    Resources.ConfigSheet_NvrDiskStatus,
                    Resources.ConfigSheet_StorageCapacity,
                    Resources.ConfigSheet_NumberOfDevices,
                    Resources.ConfigSheet_PoEConnectedCameras,
                    Resources.ConfigSheet_DateAndTime,
                    Resources.ConfigSheet_InstalledApplications,
                }
            };
        }
    }
}
