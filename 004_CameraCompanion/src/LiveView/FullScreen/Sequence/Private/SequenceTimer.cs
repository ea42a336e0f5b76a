/*
 * Runs a loop that waits the configured number of seconds and then calls the given action, until
 * Stop cancels it. Start launches the loop without awaiting it. The duration is read again on
 * every pass, so a changed setting takes effect at the next wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    internal class SequenceTimer : ISequenceTimer
    {
        private readonly ISequenceItemDurationSetting sequenceItemDurationSetting;
        private readonly Action timerAction;
        private bool isStarted;
        private CancellationTokenSource cts;

        public SequenceTimer(ISequenceItemDurationSetting sequenceItemDurationSetting, Action timerAction)
        {
            this.sequenceItemDurationSetting = sequenceItemDurationSetting;
            this.timerAction = timerAction;
        }

        public void Start() => RunAsync().FailOnFaulted();

        public void Stop()
        {
            if (isStarted == false)
                return;

            isStarted = false;
            cts.Cancel();
        }

        private async Task RunAsync()
        {
            isStarted = true;

            cts = new CancellationTokenSource();

            do
            {
                // ContinueWith turns a cancelled delay into false instead of an exception, so Stop
                // ends the wait early without throwing.
                var completed = await Task.Delay(TimeSpan.FromSeconds(sequenceItemDurationSetting.Value), cts.Token).ContinueWith(x =>
                {
                    return !x.IsCanceled;
                });

                // isStarted is checked as well so that the action does not run after Stop.
                if (completed && isStarted)
                {
                    timerAction();
                }

            } while (isStarted);

            cts.Dispose();
        }
    }
}
