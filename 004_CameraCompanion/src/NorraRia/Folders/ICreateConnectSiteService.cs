using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.NorraRia.Folders
{
	/// <summary>
	/// Interface for the service that creates a site for the user in NorraRia which
	/// they have access to.
	/// </summary>
	public interface ICreateConnectSiteService
	{
		/// <summary>
		/// Creates a site for the user in NorraRia.
		/// </summary>
		/// <param name="siteName">Name of the site, a descriptive name that helps distinguish
		/// between different instances.</param>
		/// <param name="ct">Cancellation token.</param>
		Task<bool> CreateSiteAsync(string siteName, CancellationToken ct);
	}
}
