/*
 * Maps each storage configuration of a camera's device to the cameras on that device that record
 * to its disk. GetStorageConfigurationsAsync fetches the configurations and collects every known
 * camera with the same serial number. BuildConfigurationsAsync then handles one configuration at a
 * time. For each, GetCamerasConnectedToDiskAsync loads the device's action rules and device info.
 * IsCameraConnectedToDisk keeps a camera when its motion recording rule writes to that disk id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.ActionRules.Actions.V1;
using Axis.Vapix.ActionRules.Actions.V2;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
  internal class StorageConfigurationRetriever : IStorageConfigurationRetriever
  {
    private readonly IStorageConfigurationService storageConfigurationService;
    private readonly IActionRuleCache actionRuleCache;
    private readonly IActionRuleFilterer actionRuleFilterer;
    private readonly ICameraService cameraService;
    private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
    private readonly IDeviceInfoCache deviceInfoCache;

    public StorageConfigurationRetriever(IStorageConfigurationService storageConfigurationService,
      IActionRuleCache actionRuleCache, ICameraService cameraService, IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
      IDeviceInfoCache deviceInfoCache, IActionRuleFilterer actionRuleFilterer)
    {
      this.actionRuleCache = actionRuleCache;
      this.cameraService = cameraService;
      this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
      this.deviceInfoCache = deviceInfoCache;
      this.actionRuleFilterer = actionRuleFilterer;
      this.storageConfigurationService = storageConfigurationService;
    }

    public async Task<IDictionary<StorageConfiguration, IList<Camera>>> GetStorageConfigurationsAsync(Camera camera)
    {
      Parameter.RequiresNotNull(camera);

      var storageConfigurations = await storageConfigurationService.RetrieveStorageConfigurationsAsync(camera, CancellationToken.None);

      // This query is deferred, so cameraService.Cameras is read again each time it is enumerated,
      // once per disk and per loop.
      var camerasSameSerial = cameraService.Cameras.Where(c => c.SerialNumber == camera.SerialNumber);

      return await BuildConfigurationsAsync(storageConfigurations, camerasSameSerial);
    }

    private async Task<IDictionary<StorageConfiguration, IList<Camera>>> BuildConfigurationsAsync(IEnumerable<StorageConfiguration> storageConfigurations, IEnumerable<Camera> camerasSameSerial)
    {
      var storageConfigurationDictionary = new Dictionary<StorageConfiguration, IList<Camera>>();

      foreach (var configuration in storageConfigurations)
      {
        var camerasUsingDisk = await GetCamerasConnectedToDiskAsync(camerasSameSerial, configuration.DiskId);

        // Dictionary.Add throws if two retrieved configurations compare equal.
        storageConfigurationDictionary.Add(configuration, camerasUsingDisk);
      }

      return storageConfigurationDictionary;
    }

    private async Task<List<Camera>> GetCamerasConnectedToDiskAsync(IEnumerable<Camera> camerasSameSerial, string diskId)
    {
      var result = new List<Camera>();
      // The first matching camera's device stands in for all of them, since they share a serial
      // number. This throws if no known camera has the serial, unless there were no configurations
      // at all. Rules and device info are fetched again for every configuration.
      var device = camerasSameSerial.First().Device;
      var actionRules = await actionRuleCache.GetActionRulesAsync(device.SerialNumber);

      var recordingActionRules = actionRuleFilterer.FilterOnRecordingActionRules(device.SerialNumber, actionRules);

      var deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(device);

      foreach (var camera in camerasSameSerial)
      {
        if (IsCameraConnectedToDisk(camera, deviceInfo, recordingActionRules, diskId))
        {
          result.Add(camera);
        }
      }

      return result;
    }

    /// <summary>
    /// Rebuilds the expected motion rule name from the camera's serial number, video source index
    /// and the device's multi-port and multi-view flags. It then checks the actions of every rule
    /// with exactly that name.
    /// </summary>
    private bool IsCameraConnectedToDisk(Camera camera, DeviceInfo deviceInfo, IEnumerable<Axis.Vapix.ActionRules.ActionRule> actionRules, string diskId)
    {
      var actionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera.SerialNumber, camera.VideoSourceIndex,
        deviceInfo.IsMultiplePortDevice, deviceInfo.IsMultipleViewDevice);

      var actions = actionRules
        .Where(actionRule => actionRule.Name == actionRuleName)
        .Select(actionRule => actionRule.Action);

      // Both the limited and the unlimited local storage record actions count; the storage id must
      // equal the disk id exactly.
      return actions.OfType<RecordToLocalStorage>().Any(action => action.StorageId == diskId) ||
             actions.OfType<RecordToLocalStorageUnlimited>().Any(action => action.StorageId == diskId);
    }
  }
}
