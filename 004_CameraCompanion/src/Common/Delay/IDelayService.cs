/*
 * Declares an awaitable delay, with an overload that takes a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Common.Delay
{
    public interface IDelayService
    {
        Task WaitAsync(TimeSpan time);

        Task WaitAsync(TimeSpan time, CancellationToken ct);
    }
}
