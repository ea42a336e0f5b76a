/*
 * Exposes firmware upgrade candidates in three ways: GetAvailableUpgradesAsync and
 * GetUpdatedAvailableUpgradesAsync as one-off reads, an observable stream of lists, and the
 * current FirmwareUpgradeCheckState.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal interface IFirmwareUpgradeInfoService
    {
        Task<IReadOnlyList<FirmwareUpgradeDevice>> GetAvailableUpgradesAsync();
        Task<IReadOnlyList<FirmwareUpgradeDevice>> GetUpdatedAvailableUpgradesAsync();
        FirmwareUpgradeCheckState FirmwareUpgradeCheckState { get; }
        IObservable<IReadOnlyList<FirmwareUpgradeDevice>> AvailableUpgradesObservable { get; }
    }
}
