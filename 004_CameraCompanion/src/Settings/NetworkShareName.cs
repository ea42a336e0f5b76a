/*
 * Holds one network share name as a read-only string setting. The network storage wizard and the
 * recorder storage code both read it, through INetworkShareNameSetting and INvrShareNameSetting.
 */
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class NetworkShareName : ApplicationReadOnlySetting<string>, INetworkShareNameSetting,
        INvrShareNameSetting
    {
        public NetworkShareName() : base("ACC_Share")
        {
        }
    }
}
