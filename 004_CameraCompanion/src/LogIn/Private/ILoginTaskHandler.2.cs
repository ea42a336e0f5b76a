using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LogIn.Private
{
	internal interface ILoginTaskHandler
	{
		/// <summary>
		/// Stops at the first success, or reports that all the tasks failed.
		/// </summary>
		Task<LogInAttemptResult> TryLoginUntilFirstSuccessOrAllFailedAsync(IEnumerable<Task<DeviceLogInResultBase>> startedTasks, CancellationToken ct);
	}
}
