/*
 * Raises an event with no extra data when a split view opens.
 */
using System;

namespace CameraCompanion.LiveView.Private
{
    internal interface ISplitViewOpenedNotifier
    {
        event EventHandler SplitViewOpened;
    }
}
