/*
 * Declares an event that is raised with details when a call state changes.
 */
using System;

namespace CameraCompanion.Media.Metadata
{
    public interface ICallStateChangedNotifier
    {
        event EventHandler<CallStateChangedEventArgs> CallStateChanged;
    }
}
