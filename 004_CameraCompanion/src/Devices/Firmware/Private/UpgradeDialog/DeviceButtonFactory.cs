/*
 * Turns a list of device descriptions into toggle-button view models, one per entry and in input
 * order. PritaRo devices get the NVR provider and every other product type gets the camera
 * provider. Both providers are supplied at construction, so the factory creates no view model
 * itself.
 */
namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
  using System;
  using System.Collections.Generic;
  using Axis.Core.Contracts;
  using Axis.Core.Logging;
  using Cameras;
  using Cameras.CameraSnapshot;
  using Cameras.Status;
  using Devices.Storage.NetworkStorage.Nvr;
  using ProductInfo;

  internal class DeviceButtonFactory : IDeviceButtonFactory
  {
    private readonly Func<DeviceModelInfo, ICameraDeviceToggleButtonViewModel> cameraProvider;
    private readonly Func<DeviceModelInfo, INvrDeviceToggleButtonViewModel> nvrProvider;

    public DeviceButtonFactory(
      Func<DeviceModelInfo, ICameraDeviceToggleButtonViewModel> cameraDeviceViewModelProvider,
      Func<DeviceModelInfo, INvrDeviceToggleButtonViewModel> nvrDeviceViewModelProvider)
    {
      this.cameraProvider = cameraDeviceViewModelProvider;
      this.nvrProvider = nvrDeviceViewModelProvider;
    }

    public IReadOnlyCollection<IDeviceToggleButtonViewModel> CreateViewModels(IReadOnlyCollection<DeviceModelInfo> deviceInfoList)
    {
      // Fails on a null list; an empty list yields an empty read-only collection.
      Parameter.RequiresNotNull(deviceInfoList);

      var result = new List<IDeviceToggleButtonViewModel>();

      foreach(var device in deviceInfoList)
      {
        result.Add(this.CreateToggleButtonViewModel(device));
      }

      // Wrapped read-only so callers cannot add or remove buttons.
      return result.AsReadOnly();
    }

    private IDeviceToggleButtonViewModel CreateToggleButtonViewModel(DeviceModelInfo deviceModelInfo)
    {
      Log.Info($"Creating firmware button for {deviceModelInfo.Device}.");

      // Only PritaRo is routed to the NVR view model, so any other or new product type falls back
      // to the camera view model.
      IDeviceToggleButtonViewModel result = deviceModelInfo.ProductType != ProductType.PritaRo
        ? this.cameraProvider.Invoke(deviceModelInfo) : this.nvrProvider.Invoke(deviceModelInfo);

      return result;
    }
  }
}
