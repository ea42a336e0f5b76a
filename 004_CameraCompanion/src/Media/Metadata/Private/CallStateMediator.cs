/*
 * Receives call state notifications and republishes each one as a CallStateChanged event, opening
 * the door station window first when a call comes in.
 */
using System;
using Axis.Core.DependencyInjection;
using CameraCompanion.LiveView.DoorStation;

namespace CameraCompanion.Media.Metadata.Private
{
    [SingleInstance]
    internal class CallStateMediator : ICallNotificationReceiver, ICallStateChangedNotifier
    {
        private readonly IDoorStationWindowService doorStationWindowService;

        public CallStateMediator(IDoorStationWindowService doorStationWindowService)
        {
            this.doorStationWindowService = doorStationWindowService;
        }

        public event EventHandler<CallStateChangedEventArgs> CallStateChanged;

        public void NotifyCallStateChanged(string serialNumber, CallState callState)
        {
            if (callState == CallState.IncomingCall)
            {
                // Only an incoming call opens the window; OngoingCall and NoCall only raise the
                // event. The window is shown before any subscriber runs.
                doorStationWindowService.ShowDoorStationWindow(serialNumber);
            }

            CallStateChanged?.Invoke(this, new CallStateChangedEventArgs(serialNumber, callState));
        }
    }
}
