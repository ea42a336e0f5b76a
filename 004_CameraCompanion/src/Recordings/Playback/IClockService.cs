/*
 * Playback clock that raises Tick events and exposes a Position. It accepts position moves and
 * tick updates, and has a separate call to begin accepting tick updates.
 */
using System;

namespace CameraCompanion.Recordings.Playback
{
    public interface IClockService
    {
        event EventHandler<TickEventArgs> Tick;
        DateTime Position { get; }
        void MoveToPosition(DateTime newPosition);
        void UpdateTick(DateTime updatedPosition);
        void StartAcceptTickUpdates();
    }
}
