/*
 * Builds the recorder header for the configuration sheet as one configuration group, titled with
 * the recorder resource string, that holds eleven localized row labels.
 */
using CameraCompanion.Properties;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
  internal class NvrHeaderSheetData : DeviceSheetData
  {
    public NvrHeaderSheetData()
    {
      // The group is added in the constructor, so every new instance already contains the header.
      ConfigurationGroups.Add(GetNvrHeader());
    }

    private static ConfigurationGroupData GetNvrHeader()
    {
      // The labels are added in the order they are listed here.
      return new ConfigurationGroupData(Resources.ConfigSheet_Recorder) { CategoryData = {
            Resources.ConfigSheet_Name, 
            Resources.ConfigSheet_Ipv4Address, 
            Resources.ConfigSheet_Ipv6Address,
            Resources.ConfigSheet_IPv6Enabled,
            Resources.ConfigSheet_DHCP,
            Resources.ConfigSheet_SerialNumber,
            Resources.ConfigSheet_Firmware,
            Resources.ConfigSheet_StorageCapacity,
            Resources.ConfigSheet_NumberOfShares,
            Resources.ConfigSheet_PoEConnectedCameras,
            Resources.ConfigSheet_DateAndTime }};
    }
  }
}
