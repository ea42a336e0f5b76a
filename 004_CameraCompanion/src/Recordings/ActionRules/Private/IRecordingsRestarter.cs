/*
 * Restarts a camera's recordings asynchronously, with support for cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.ActionRules.Private
{
	internal interface IRecordingsRestarter
	{
		Task RestartRecordingsAsync(Camera camera, CancellationToken ct);
	}
}
