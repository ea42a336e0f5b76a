/*
 * Installs the NorraRia deployment agent application on a camera, then registers that camera with
 * NorraRia. The public InstallApplicationAsync uses the first camera of the same-serial group. It
 * creates a fresh account password and installs a user with it, then removes any existing copy of
 * the application. Next it uploads the application, waits, starts it, and configures the agent
 * with that password. The agent info this returns is used to add the device under the current
 * site, and event topics are added when the notification toggle is on. Each failing step throws
 * CameraInstallException through LogAndThrowOnFail, so no later step runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Autofac.Features.AttributeFilters;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Applications;
using CameraCompanion.NorraRia.Devices;
using CameraCompanion.NorraRia.Devices.Events;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.Sites;
using CameraCompanion.Wrappers.Connect.Devices;
using Common.FeatureToggling;
using Common.Security;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent
{
  internal class AgentAcapInstaller : IAcapInstallationPlugin
  {
    private readonly IAgentAcapInfoBuilder agentAcapInfoBuilder;
    private readonly IAcapService acapService;
    private readonly IWizardAgentConfigurationService wizardAgentConfigurationService;
    private readonly IDevicesClientWrapper devicesClientWrapper;
    private readonly IDelayService delayService;
    private readonly IUserInstallation userInstallation;
    private readonly ISecurePasswordGenerator securePasswordGenerator;
    private readonly ISiteService siteService;
    private readonly IFeatureToggleService featureToggleService;
    private readonly ICommunicationAgentService communicationAgentService;
    private readonly IDeviceEventConfigurationService deviceEventConfigurationService;
    /// <summary>
    /// The fixed pause between upload and start, passed to the delay service together with the
    /// caller's cancellation token.
    /// </summary>
    private readonly TimeSpan timeBetweenInstallingAndStartingAcap = TimeSpan.FromSeconds(10);
    /// <summary>
    /// The length and the count of non-alphanumeric characters given to the password generator for
    /// the agent account.
    /// </summary>
    private const int SecurePasswordLength = 64;
    private const int PasswordNonAlphaNumericCharacters = 21;
    /// <summary>
    /// This name must match the name the camera reports for the application, because it is used for
    /// detecting an existing install, uninstalling and starting.
    /// </summary>
    private const string AcapName = "NorraRiaDeploymentAgentAcap";

    public AgentAcapInstaller(
      IAgentAcapInfoBuilder agentAcapInfoBuilder, IAcapService acapService,
      IWizardAgentConfigurationService wizardAgentConfigurationService,
      IDevicesClientWrapper devicesClientWrapper,
      IDelayService delayService, IUserInstallation userInstallation,
      ISecurePasswordGenerator securePasswordGenerator,
      ISiteService siteService, IFeatureToggleService featureToggleService,
      ICommunicationAgentService communicationAgentService,
      IDeviceEventConfigurationService deviceEventConfigurationService)
    {
      this.agentAcapInfoBuilder = agentAcapInfoBuilder;
      this.acapService = acapService;
      this.wizardAgentConfigurationService = wizardAgentConfigurationService;
      this.devicesClientWrapper = devicesClientWrapper;
      this.delayService = delayService;
      this.userInstallation = userInstallation;
      this.securePasswordGenerator = securePasswordGenerator;
      this.siteService = siteService;
      this.featureToggleService = featureToggleService;
      this.communicationAgentService = communicationAgentService;
      this.deviceEventConfigurationService = deviceEventConfigurationService;
    }

    /// <summary>
    /// Requires a non-null, non-empty camera sequence; only its first element is used. When the
    /// NorraRia toggle is on, installedApplications is enumerated, so it must then be non-null.
    /// </summary>
    public async Task InstallApplicationAsync(
      IEnumerable<InstallCamera> camerasSameSerial,
      IEnumerable<CameraApplication> installedApplications,
      string password, CancellationToken ct)
    {
      Parameter.RequiresNotNull(camerasSameSerial);
      Parameter.Requires(camerasSameSerial.Any());

      var installDevice = camerasSameSerial.First();
      // With the toggle off, the method returns after the argument checks and changes nothing on
      // the camera.
      if (!featureToggleService.NorraRiaIsEnabled)
      {
        return;
      }

      // The password is created on each call and disposed when the method exits, whether it
      // returns or throws, after ConfigureApplicationAsync has received it.
      using var agentAccountPassword =
        securePasswordGenerator.CreateSecurePassword(SecurePasswordLength, PasswordNonAlphaNumericCharacters);

      // The user is created before anything is uploaded, with the same password object that is
      // later passed to ConfigureApplicationAsync.
      await userInstallation.InstallNorraRiaUserAsync(installDevice, agentAccountPassword);

      Log.Info($"Starting NorraRia Deployment agent installation.");

      var device = installDevice.ToDevice();
      // An existing copy is uninstalled first; if removal fails, the exception stops the method
      // before any upload.
      if (IsAlreadyInstalled(installedApplications))
      {
        await RemoveAcapAsync(device, ct);
      }

      await InstallApplicationAsync(device, ct);

      // Some cameras were not ready to start the application after it was installed, so wait a while between these two steps.
      await delayService.WaitAsync(timeBetweenInstallingAndStartingAcap, ct);

      await StartApplicationAsync(device, ct);

      // The returned agent info supplies the identity used when adding the device, and for
      // removing the agent again if that add fails.
      var agentInfo =
        await wizardAgentConfigurationService.ConfigureApplicationAsync(device, agentAccountPassword, ct);

      var addedDevice = await AddDeviceAsync(installDevice, agentInfo, ct);

      // Event topics need the NorraRia id of the added device, so this step can only follow
      // AddDeviceAsync.
      if (featureToggleService.ConnectNotificationsEnabled)
      {
        await ConfigureDeviceEventsAsync(addedDevice, installDevice, ct);
      }
    }

    /// <summary>
    /// Checks support before uploading, so an unsupported camera throws without any upload attempt.
    /// </summary>
    private async Task InstallApplicationAsync(Device device, CancellationToken ct)
    {
      Log.Info($"Finding architecture version of Axis Deployment agent for device {device}.");
      var agentAcapInfoResult = await agentAcapInfoBuilder.BuildAsync(device, ct);
      if (!agentAcapInfoResult.IsAcapSupported)
      {
        LogAndThrowOnFail($"Failed to find an acap version of {AcapName} that is supported on {device}.");
      }

      Log.Info($"Starting upload of NorraRia Deployment agent to device {device}.");
      var isInstalled = await acapService.UploadAcapAsync(device, agentAcapInfoResult, ct);
      if (!isInstalled)
      {
        LogAndThrowOnFail($"Failed to upload acap {AcapName} to device {device}.");
      }

      Log.Info($"Acap {AcapName} was successfully installed on device {device}.");
    }

    private async Task RemoveAcapAsync(Device device, CancellationToken ct)
    {
      Log.Info("Removing NorraRia Deployment agent.");
      var uninstallAcapStatus = await acapService.UninstallAcapAsync(device, AcapName, ct);
      // Only Success is accepted here; every other status throws.
      if (uninstallAcapStatus != AcapStatus.Success)
      {
        LogAndThrowOnFail($"Failed to uninstall acap {AcapName} from device {device}.");
      }
    }

    private async Task StartApplicationAsync(Device device, CancellationToken ct)
    {
      Log.Info($"Starting NorraRia Deployment agent on device {device}.");
      var started = await acapService.StartAcapAsync(device, AcapName, ct);
      // ApplicationAlreadyRunning counts as success, so an application that is already running
      // does not fail the install.
      switch (started)
      {
        case AcapStatus.Success:
        case AcapStatus.ApplicationAlreadyRunning:
          break;
        default:
          LogAndThrowOnFail(
            $"Failed to start acap {AcapName} on device {device}. Status: {started}");
          break;
      }

      Log.Info($"Acap {AcapName} was successfully started on device {device}.");
    }

    private async Task<NorraRiaDeviceInfo> AddDeviceAsync(
      InstallCamera installCamera, DeploymentAgentInfo deploymentAgentInfo,
      CancellationToken ct)
    {
      Log.Info($"Adding device {installCamera} to NorraRia.");

      // The device is registered under the current site's InternetId; a null result means the add
      // failed.
      var addedDevice = await devicesClientWrapper.AddDeviceAsync(
        installCamera.ToDevice(), installCamera.Name, deploymentAgentInfo, siteService.CurrentSite.InternetId, ct);
      if (addedDevice == null)
      {
        var responseMessage =
          $"Failed to add device {installCamera} to NorraRia, ";
        // On failure the agent is removed again, and the message says whether that removal worked;
        // in both cases the method then throws.
        var removeAgentWasSuccessful = await CleanUpAsync(deploymentAgentInfo);
        responseMessage += removeAgentWasSuccessful
          ? $"removed agent: {deploymentAgentInfo.Identity}."
          : $"also failed to remove agent: {deploymentAgentInfo.Identity}.";

        LogAndThrowOnFail(responseMessage);
      }

      Log.Info($"Successfully added device {installCamera} using " +
               $"agent {deploymentAgentInfo} to NorraRia.");
      return addedDevice;
    }

    private async Task ConfigureDeviceEventsAsync(
      NorraRiaDeviceInfo addedDevice,
      InstallCamera installDevice,
      CancellationToken ct)
    {
      // VMD topics are added using the camera's video source count; a false result throws.
      var vmdWasAdded =
        await deviceEventConfigurationService.AddVmdEventTopicsAsync(addedDevice.Id, installDevice.VideoSourceCount, ct);
      if (!vmdWasAdded)
      {
        LogAndThrowOnFail($"Could not add VMD topics for device {addedDevice.SerialNumber}.");
      }

      // Only door stations get the extra door station topic, and it is added after the VMD topics
      // succeed.
      if (installDevice.ProductType == ProductInfo.ProductType.DoorStation)
      {
        var doorStationWasAdded =
          await deviceEventConfigurationService.AddDoorStationEventTopicAsync(addedDevice.Id, ct);
        if (!doorStationWasAdded)
        {
          LogAndThrowOnFail($"Could not add Door station topics for device {addedDevice.SerialNumber}.");
        }
      }
    }

    /// <summary>
    /// This call does not take the install's token and passes CancellationToken.None, so cleanup is
    /// not cancelled along with the install.
    /// </summary>
    private Task<bool> CleanUpAsync(DeploymentAgentInfo deploymentAgentInfo) =>
      communicationAgentService.RemoveAgentAsync(deploymentAgentInfo.Identity, CancellationToken.None);

    /// <summary>
    /// Exact name comparison with ==, so a name that differs only in case does not count as
    /// installed.
    /// </summary>
    private static bool IsAlreadyInstalled(IEnumerable<CameraApplication> installedAcaps) =>
      installedAcaps.Any(app => app.Name == AcapName);

    /// <summary>
    /// This method always throws, so callers rely on it to stop further steps; for example,
    /// AddDeviceAsync never returns null.
    /// </summary>
    private static void LogAndThrowOnFail(string errorMessage)
    {
      Log.Warn(errorMessage);
      throw new CameraInstallException(errorMessage, CameraInstallStatus.AgentInstallationError, null);
    }
  }
}
