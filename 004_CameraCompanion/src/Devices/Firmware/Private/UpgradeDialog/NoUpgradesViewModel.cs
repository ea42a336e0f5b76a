/*
 * Content with nothing to upgrade: CanUpgrade is always false, and UpgradeDevicesAsync completes
 * immediately without doing anything.
 */
using System.Threading.Tasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    internal class NoUpgradesViewModel : ViewModelBase, IUpgradeContentViewModel
    {
        public bool CanUpgrade => false;

        public Task UpgradeDevicesAsync()
        {
            return Task.CompletedTask;
        }
    }
}
