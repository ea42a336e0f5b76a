/*
 * Implements IDelayService by passing both waits to Task.Delay; with a token, cancelling it ends
 * the wait with a cancelled task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Common.Delay.Private
{
    internal class DelayService : IDelayService
    {
        public Task WaitAsync(TimeSpan time) => Task.Delay(time);

        public Task WaitAsync(TimeSpan time, CancellationToken ct) => Task.Delay(time, ct);
    }
}
