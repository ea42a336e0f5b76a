using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.NorraRia.Users
{
	/// <summary>
	/// Service for getting the current user when signed in using the axis user service.
	/// </summary>
	public interface ICurrentConnectUserService
	{
		/// <summary>
		/// Returns the currently signed in NorraRia user.
		/// </summary>
		/// <param name="ct">An optional cancellation token.</param>
		Task<NorraRiaUser> GetCurrentUserAsync(CancellationToken ct);
	}
}
