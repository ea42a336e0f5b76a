using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration
{
	/// <summary>
	/// Sets up the Connect agent application on a device during the setup wizard. The password is
	/// passed as a SecureString and should not be turned into a plain string for longer than
	/// needed.
	/// </summary>
	internal interface IWizardAgentConfigurationService
	{
		/// <summary>
		/// Configures the application based on the signed in account and registration on the cloud.
		/// </summary>
		/// <param name="device">The device we want to claim.</param>
		/// <param name="password">The password for the specified device.</param>
		/// <param name="ct">Cancellation token.</param>
		/// <returns>The claimed agent info or null.</returns>
		Task<DeploymentAgentInfo> ConfigureApplicationAsync(Device device, SecureString password, CancellationToken ct);
	}
}
