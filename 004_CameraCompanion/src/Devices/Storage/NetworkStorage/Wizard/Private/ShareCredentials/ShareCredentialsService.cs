/*
 * Prepares NVR credentials and HTTPS trust for the network share wizard.
 * TryFindNvrCredentialsAsync returns the credentials of a device the NVR service already knows.
 * Otherwise it builds a device from the wizard's address and site password and asks the NVR
 * credentials service to find working credentials. VerifyOrConfigureNvrTrustAsync runs three steps
 * in order: it reads the firmware over HTTP to see whether HTTPS applies, probes an API to test
 * trust, and installs a certificate only after a trust failure. Errors along this path are turned
 * into CredentialsException or NvrException for the wizard.
 */
using System;
using System.Threading;
using System.Net;
using System.Threading.Tasks;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Https;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Cameras.AddCameras;
using System.Security.Cryptography;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard;
using CameraCompanion.Devices.Nvr.System;
using CameraCompanion.SecurityMode;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Web.FirmwareLegacy;
using Common.Extensions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials
{
	internal class ShareCredentialsService : IShareCredentialsService
	{
		private readonly IAdminUserNameSetting adminUserNameSetting;
		private readonly INvrCredentialsService nvrCredentialsService;
		private readonly IDeviceFactory deviceFactory;
		private readonly INvrService nvrService;
		private readonly IDeviceConnectionInfoCache deviceConnectionInfo;
		private readonly ICertificateConfigurationService certificateConfigurationService;
		private readonly IVapixDeviceForSecurityModeFactory vapixDeviceForSecurityModeFactory;
		private readonly INvrSystemService nvrSystemService;
		private readonly IApiService apiService;

		public ShareCredentialsService(
			IAdminUserNameSetting adminUserNameSetting,
			INvrCredentialsService nvrCredentialsService,
			IDeviceFactory deviceFactory,
			INvrService nvrService,
			IDeviceConnectionInfoCache deviceConnectionInfo,
			ICertificateConfigurationService certificateConfigurationService,
			IVapixDeviceForSecurityModeFactory vapixDeviceForSecurityModeFactory,
			INvrSystemService nvrSystemService,
			IApiService apiService)
		{
			this.adminUserNameSetting = adminUserNameSetting;
			this.nvrCredentialsService = nvrCredentialsService;
			this.deviceFactory = deviceFactory;
			this.nvrService = nvrService;
			this.deviceConnectionInfo = deviceConnectionInfo;
			this.certificateConfigurationService = certificateConfigurationService;
			this.vapixDeviceForSecurityModeFactory = vapixDeviceForSecurityModeFactory;
			this.nvrSystemService = nvrSystemService;
			this.apiService = apiService;
		}

		public async Task<NetworkCredential> TryFindNvrCredentialsAsync(NetworkShareWizardConfiguration configuration)
		{
			var deviceViewModel = configuration.Device;

			Device device;
			// A device already known by serial number ends the lookup; no new device is created.
			if (nvrService.TryGetDevice(deviceViewModel.SerialNumber, out device))
			{
				return device.Credentials;
			}

			// The fallback pairs the configured admin user name with the site password, and the
			// fixed port 80 means the device is first reached over plain HTTP.
			var credentials = new NetworkCredential(adminUserNameSetting.Value, configuration.SitePassword);
			device = await deviceFactory.CreateAsync(
				serialNumber: deviceViewModel.SerialNumber,
				credential: credentials,
				address: deviceViewModel.Address,
				port: 80,
				ipv6Address: deviceViewModel.Ipv6Address);

			// This search cannot be cancelled because it is given CancellationToken.None.
			return await nvrCredentialsService.TryFindCredentialsAsync(device, CancellationToken.None);
		}

		public Task<bool> VerifyNvrCredentialsAsync(Device device, CancellationToken ct)
		{
			return nvrCredentialsService.IsAuthenticationValidAsync(device, ct);
		}

		public async Task VerifyOrConfigureNvrTrustAsync(string serialNumber, string userName, string password, CancellationToken ct)
		{
			var connectionInfo = await deviceConnectionInfo.GetAsync(serialNumber);
			var credentials = new NetworkCredential(userName, password);

			// Firmware without HTTPS support ends the method here, so trust is never probed and no
			// certificate is configured.
			var isHttpsSupported = await NvrSupportsHttpsAsync(connectionInfo, credentials);
			if (!isHttpsSupported)
			{
				return;
			}

			var isTrusted = await NvrIsTrustedAsync(serialNumber, credentials, connectionInfo, ct);
			if (isTrusted)
			{
				return;
			}

			// Reached only when HTTPS is supported and the trust probe reported a trust failure.
			await TryToConfigureCertificateOnNvrAsync(serialNumber, connectionInfo, userName, password);
		}
	
		private async Task<bool> NvrIsTrustedAsync(string serialNumber, NetworkCredential credentials, ConnectionInfo connectionInfo, CancellationToken ct)
		{
			try
			{
				Log.Info($"Verifying HTTPS trust with device: {serialNumber}.");
				// The availability result itself is ignored; only whether this call throws decides
				// the outcome.
				await apiService.IsApiAvailableAsync(connectionInfo, credentials, "disk-management", ct);
			}
			catch (VapixException ex) when (ex.IsHttpsTrustFailureException())
			{
				Log.Warn("Trust could not be established with device: " + serialNumber + ". Trying to configure certificate with provided credentials.");
				// A trust failure is the only outcome that leads the caller to configure a
				// certificate.
				return false;
			}
			catch (Axis.Vapix.NoContactException)
			{
				// Lost contact goes to the caller instead of being read as a trust result.
				throw;
			}
			catch (VapixException)
			{
				// Any other VAPIX error is not a trust failure, so the connection counts as
				// trusted.
				return true;
			}
			return true;
		}
		
		private async Task<bool> NvrSupportsHttpsAsync(DeviceConnectionInfo connectionInfo, NetworkCredential credentials)
		{
			// The copy sets the security policy to HTTP, so the firmware version can be read
			// before HTTPS trust is known.
			var httpDeviceConnectionInfo = connectionInfo.With(securityModeInfo: connectionInfo.SecurityModeInfo.With(securityModePolicies: SecurityModePolicies.Http));

			FirmwareVersion firmwareVersion;
			try
			{
				firmwareVersion = await nvrSystemService.GetFirmwareVersionAsync(httpDeviceConnectionInfo, credentials, CancellationToken.None);
			}
			catch (NvrInvalidCredentialsException ex)
			{
				// Rejected credentials and any VAPIX failure while reading the firmware both reach
				// the caller as CredentialsException.
				throw new CredentialsException(innerException: ex);
			}
			catch (VapixException ex)
			{
				throw new CredentialsException(innerException: ex);
			}
			// The result is true only when the checker returns Supported for this firmware string
			// and ProductType.PritaRo; any other status counts as no HTTPS support.
			return SupportedFirmwareVersionChecker.IsHttpsSupported(firmwareVersion.ToString(), ProductType.PritaRo) == FirmwareVersionStatus.Supported;
		}

		private async Task TryToConfigureCertificateOnNvrAsync(string serialNumber, ConnectionInfo connectionInfo, string userName, string password)
		{
			try
			{
				// The certificate is sent through an HTTP VAPIX device, so this step does not rely
				// on the HTTPS trust that just failed.
				var vapixDevice = vapixDeviceForSecurityModeFactory.CreateHttpVapixDevice(connectionInfo, new NetworkCredential(userName, password));
				await certificateConfigurationService.ConfigureCertificateAsync(ProductType.PritaRo, vapixDevice, serialNumber);
			}
			catch (InvalidCredentialsException ex)
			{
				// Wrong credentials keep their message, while VAPIX and cryptographic failures are
				// wrapped as NvrException.
				throw new CredentialsException(ex.Message, ex);
			}
			catch (VapixException ex)
			{
				throw new NvrException(ex);
			}
			catch (CryptographicException ex)
			{
				throw new NvrException(ex);
			}
		}
	}
}
