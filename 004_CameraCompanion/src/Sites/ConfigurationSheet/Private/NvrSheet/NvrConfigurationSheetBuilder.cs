/*
 * Turns the NvrConfigurationData gathered for one recorder into a DeviceSheetData that holds a
 * single configuration group of display values. BuildNvrSheetDataAsync wraps the group that
 * BuildNvrGroupDataAsync fills. NvrConfigurationSheetBuilderHelper and PortStatusRowBuilder format
 * most of the values. The address also needs the device's connection info, which is fetched from
 * the injected cache.
 */
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.NvrSheet
{
    internal class NvrConfigurationSheetBuilder : INvrConfigurationSheetBuilder
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public NvrConfigurationSheetBuilder(IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public async Task<DeviceSheetData> BuildNvrSheetDataAsync(NvrConfigurationData configurationData)
        {
            var data = new DeviceSheetData();
            // The returned sheet always carries exactly this one group.
            data.ConfigurationGroups.Add(await BuildNvrGroupDataAsync(configurationData));
            return data;
        }

        private async Task<ConfigurationGroupData> BuildNvrGroupDataAsync(NvrConfigurationData configurationData)
        {
            // Values are appended in a fixed order that matches, one to one, the thirteen labels
            // NvrHeaderSheetData adds under the same group title. Adding, removing or reordering a
            // row here needs the same change there, or values land under the wrong labels.
            var data = new ConfigurationGroupData(Resources.ConfigSheet_Recorder);

            data.CategoryData.Add(NvrConfigurationSheetBuilderHelper.GetModelFullName(configurationData));

            // Connection info is looked up here and not taken from configurationData, then passed
            // to GetAddress together with it.
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(configurationData.Device);

            data.CategoryData.Add(NvrConfigurationSheetBuilderHelper.GetAddress(configurationData, deviceConnectionInfo));
            // A null IPv6 address, as in the reduced record built for an unreachable device,
            // becomes an empty cell.
            data.CategoryData.Add(configurationData.Ipv6Address ?? string.Empty);
            data.CategoryData.Add(NvrConfigurationSheetBuilderHelper.GetIsIPv6EnabledText(configurationData.Ipv6Status));
            data.CategoryData.Add(NvrConfigurationSheetBuilderHelper.GetDhcpEnabledText(configurationData.NvrIpv4Configuration));
            data.CategoryData.Add(configurationData.Device.SerialNumber);
            data.CategoryData.Add(NvrConfigurationSheetBuilderHelper.GetFirmwareVersionText(configurationData));
            data.CategoryData.Add(NvrConfigurationSheetBuilderHelper.GetDiskHealthStatusText(configurationData));
            data.CategoryData.Add(NvrConfigurationSheetBuilderHelper.GetStorageCapacityText(configurationData.Capabilities));
            data.CategoryData.Add(
                NvrConfigurationSheetBuilderHelper.GetNumberOfDevicesText(configurationData.NumberOfDevices, configurationData.Capabilities));
            data.CategoryData.Add(PortStatusRowBuilder.BuildRows(configurationData));
            data.CategoryData.Add(NvrConfigurationSheetBuilderHelper.GetDateAndTimeText(configurationData.DataRetrievalTimestamp));
            data.CategoryData.Add(NvrConfigurationSheetBuilderHelper.GetInstalledApplicationsText(configurationData));
            return data;
        }
    }
}
