/*
 * Collects the data shown for one NVR on the configuration sheet by running five queries one after
 * another: date and time, IPv6, IPv4, capabilities and the network share count. Each query goes
 * through its own helper, which catches NvrException, logs a warning and returns a fallback value,
 * so one failed query does not stop the ones after it. The fallbacks are null for date and time,
 * IPv4 and capabilities, Unknown with an empty address for IPv6, and -1 for the share count. Any
 * other exception passes to the caller. The results are then combined into a single
 * NvrConfigurationData.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Nvr.DateAndTime;
using Axis.Vapix.Nvr.Ipv4;
using CameraCompanion.Sites.ConfigurationSheet;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
  internal class NvrConfigurationSheetSequence : INvrConfigurationSheetSequence
  {
    private readonly INvrIpv6Service nvrIpv6Service;
    private readonly INvrIpv4Service nvrIpv4Service;
    private readonly INvrDateTimeService nvrDateTimeService;
    private readonly INvrInfoService nvrInfoService;
    private readonly INvrStorageService nvrStorageService;

    public NvrConfigurationSheetSequence(INvrIpv6Service nvrIpv6Service, INvrIpv4Service nvrIpv4Service, INvrDateTimeService nvrDateTimeService, INvrInfoService nvrInfoService, INvrStorageService nvrStorageService)
    {
      this.nvrIpv6Service = nvrIpv6Service;
      this.nvrIpv4Service = nvrIpv4Service;
      this.nvrDateTimeService = nvrDateTimeService;
      this.nvrInfoService = nvrInfoService;
      this.nvrStorageService = nvrStorageService;
    }

    public async Task<NvrConfigurationData> GetConfigurationDataAsync(AccessibleDeviceNvrInfo nvrInfo, CancellationToken ct)
    {
      Parameter.RequiresNotNull(nvrInfo);

      // Each query is awaited before the next one starts, so the total time is the sum of all five
      // queries.
      NvrDateAndTime dateTimeInfo = await GetDateAndTimeAsync(nvrInfo, ct);
      Ipv6Info nvrIpv6Info = await GetIpv6InfoAsync(nvrInfo, ct);
      // Null means the query failed.
      Ipv4Configuration nvrIpv4Configuration = await TryGetIpv4ConfigurationAsync(nvrInfo, ct);
      NvrCapabilitiesInfo capabilities = await GetCapabilitiesAsync(nvrInfo, ct);
      var numberOfShares = await GetNumberOfSharesAsync(nvrInfo, ct);

      // The members of nvrIpv6Info are read without a null check because GetIpv6InfoAsync returns
      // a fallback object instead of null when NvrException is thrown. The other arguments may be
      // null, or -1 for the share count, when their query failed.
      return new NvrConfigurationData(nvrInfo, nvrIpv6Info.Ipv6Status, nvrIpv6Info.Ipv6Address, nvrIpv4Configuration, dateTimeInfo, capabilities, numberOfShares);
    }

    private async Task<Ipv4Configuration> TryGetIpv4ConfigurationAsync(AccessibleDeviceNvrInfo nvrInfo, CancellationToken ct)
    {
      try
      {
        return await nvrIpv4Service.GetIpv4ConfigurationAsync(nvrInfo.NvrDevice, ct);
      }
      catch (NvrException ex)
      {
        Log.Warn("Failed to get IPv4 info from NVR. {0}", ex.Message);
        return null;
      }
    }

    private async Task<Ipv6Info> GetIpv6InfoAsync(AccessibleDeviceNvrInfo nvrInfo, CancellationToken ct)
    {
      try
      {
        return await nvrIpv6Service.GetIpv6InfoAsync(nvrInfo.NvrDevice, ct);
      }
      catch (NvrException ex)
      {
        Log.Warn("Failed to get IPv6 info from NVR. {0}", ex.Message);
        // An Unknown status with an empty address stands in for the real value so that the caller
        // can still read both fields.
        return new Ipv6Info(Ipv6Status.Unknown, String.Empty);
      }
    }

    private async Task<NvrDateAndTime> GetDateAndTimeAsync(AccessibleDeviceNvrInfo nvrInfo, CancellationToken ct)
    {
      try
      {
        return await nvrDateTimeService.GetDateTimeAsync(nvrInfo.NvrDevice, ct);
      }
      catch (NvrException ex)
      {
        Log.Warn("Failed to get date and time from NVR. {0}", ex.Message);
        return null;
      }
    }

    private async Task<NvrCapabilitiesInfo> GetCapabilitiesAsync(AccessibleDeviceNvrInfo nvrInfo, CancellationToken ct)
    {
      try
      {
        return await nvrInfoService.GetCapabilitiesAsync(nvrInfo.NvrDevice, ct);
      }
      catch (NvrException ex)
      {
        Log.Warn("Failed to get capabilities from NVR. {0}", ex.Message);
        return null;
      }
    }

    private async Task<int> GetNumberOfSharesAsync(AccessibleDeviceNvrInfo nvrInfo, CancellationToken ct)
    {
      try
      {
        var nvrShares = await nvrStorageService.ListSharesAsync(nvrInfo.NvrDevice, ct);
        // Only the number of shares is kept; the share list itself is discarded.
        return nvrShares.Count;
      }
      catch (NvrException ex)
      {
        Log.Warn("Failed to get network shares from NVR. {0}", ex.Message);
        // -1 tells a failed query apart from an NVR that really has zero shares.
        return -1;
      }
    }
  }
}
