/*
 * Adds the wizard cameras meant for one NVR to that NVR, returning a bool and honouring
 * cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private.Tunnel
{
	internal interface INvrTunnelConfigurationService
	{
		Task<bool> AddDevicesAsync(Device nvrDevice, IEnumerable<WizardCamera> devicesToBeInstalledOnThisNvr, CancellationToken ct);
	}
}
