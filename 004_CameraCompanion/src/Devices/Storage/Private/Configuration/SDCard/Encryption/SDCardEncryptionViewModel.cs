/*
 * Loads a camera's SD card encryption state into a bindable checkbox model. On load it asks the
 * capabilities cache whether the camera supports SD card encryption. Only if it does, it reads the
 * disk cache to decide whether the checkbox is enabled and what it shows. The selected state
 * starts equal to the device's loaded state, so comparing the two later gives the action to take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption
{
  internal class SDCardEncryptionViewModel : ViewModelBase
  {
    private readonly IDiskCapabilitiesCache diskCapabilitiesCache;
    private readonly IDiskCache diskCache;
    private readonly Camera selectedCamera;
    /// <summary>
    /// Encryption state read from the camera at load: true, false, or null when disks are mixed; it
    /// also stays null when there is no camera or no support.
    /// </summary>
    private bool? isEncryptionCurrentlyEnabled;

    public bool? IsEncryptionSelected
    {
      get => Get<bool?>();
      set => Set(value);
    }
    public bool? IsSDCardEncryptionSupported
    {
      get => Get<bool?>();
      set => Set(value);
    }
    public bool IsCheckboxEnabled
    {
      get => Get<bool>();
      private set => Set(value);
    }
    
    /// <summary>
    /// A mixed (null) loaded state compared with a true or false choice also counts as toggled.
    /// </summary>
    private bool HasEncryptionBeenToggled => isEncryptionCurrentlyEnabled != IsEncryptionSelected;
    
    public override async Task OnLoadedAsync()
    {
      if (selectedCamera == null)
      {
        return;
      }
      
      IsSDCardEncryptionSupported = await IsSDCardEncryptionSupportedAsync(selectedCamera);
      
      if (IsSDCardEncryptionSupported == true)
      {
        IsCheckboxEnabled = await HasAnyEncryptableDisksAsync(selectedCamera);
        
        isEncryptionCurrentlyEnabled = await IsEncryptionCurrentlyEnabledAsync(selectedCamera);
        IsEncryptionSelected = isEncryptionCurrentlyEnabled;
      }
      
      NotifyAllPropertiesChanged();
      await base.OnLoadedAsync();
    }

    private async Task<bool> HasAnyEncryptableDisksAsync(Camera camera)
    {
      var encryptableDisks = await GetEncryptableDisksAsync(camera);
      
      return encryptableDisks.Any();
    }
    
    /// <summary>
    /// Tri-state over encryptable disks: false when none are encrypted, including when there are no
    /// disks, true when all are, and null when mixed; 1 of 2 encrypted gives null.
    /// </summary>
    private async Task<bool?> IsEncryptionCurrentlyEnabledAsync(Camera camera)
    {
      var encryptableDisks = await GetEncryptableDisksAsync(camera);
      var encryptedDisksCount = encryptableDisks.Count(d => d.IsDiskEncrypted);

      if (encryptedDisksCount == 0)
      {
        return false;
      }
      
      if (encryptedDisksCount == encryptableDisks.Count)
      {
        return true;
      }

      return null;
    }

    private async Task<IReadOnlyCollection<Axis.Vapix.Disks.Disk>> GetEncryptableDisksAsync(Camera camera)
    {
      return (await diskCache.GetDiskInfoAsync(camera.SerialNumber)).Disks
        .Where(disk => disk.IsEncryptable())
        .ToList();
    }
    
    private async Task<bool> IsSDCardEncryptionSupportedAsync(Camera camera)
    {
      var disksCapabilities = await diskCapabilitiesCache.GetDiskCapabilitiesAsync(camera.SerialNumber);

      // Empty capabilities mean unsupported, but All over zero SD card entries returns true.
      if (!disksCapabilities.Any())
      {
        return false;
      }
      
      return disksCapabilities.Where(kvp => kvp.Key.IsSDCard).All(kvp => kvp.Value.IsEncryptionSupported);
    }
    
    private EncryptionAction GetEncryptionAction()
    {
      if (!HasEncryptionBeenToggled)
      {
        return EncryptionAction.None;
      }
      
      // After a toggle, both a false and a null (mixed) selection map to Disable.
      if (IsEncryptionSelected != true)
      {
        return EncryptionAction.Disable;
      }
      
      return EncryptionAction.Enable;
    }
  }
}
