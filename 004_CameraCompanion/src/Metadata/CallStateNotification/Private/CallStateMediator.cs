/*
 * Single shared hub for call states. Each published state is forwarded to subscribers of
 * CallStateChanged, and an incoming call first opens the door station window for that device.
 */
using System;
using System.Reactive.Subjects;
using Axis.Core.DependencyInjection;
using CameraCompanion.LiveView.DoorStation;

namespace CameraCompanion.Metadata.CallStateNotification.Private
{
    [SingleInstance]
    internal class CallStateMediator : ICallStatePublisher, ICallStateChangedNotifier
    {
        private readonly IDoorStationWindowService doorStationWindowService;

        /// <summary>
        /// A plain subject: subscribers get only the states published after they subscribe, with no
        /// replay.
        /// </summary>
        private readonly Subject<CallStateChangedNotification> callstateChangedSubject =
            new Subject<CallStateChangedNotification>();

        public CallStateMediator(IDoorStationWindowService doorStationWindowService)
        {
            this.doorStationWindowService = doorStationWindowService;
        }

        public IObservable<CallStateChangedNotification> CallStateChanged => callstateChangedSubject;

        public void Publish(string serialNumber, CallState callState)
        {
            if (callState == CallState.IncomingCall)
            {
                // The window is opened before subscribers are notified, and only for IncomingCall;
                // OngoingCall and NoCall leave it alone.
                doorStationWindowService.ShowDoorStationWindow(serialNumber);
            }

            callstateChangedSubject.OnNext(new CallStateChangedNotification(serialNumber, callState));
        }

        public void Dispose() => callstateChangedSubject.Dispose();
    }
}
