namespace CameraCompanion.LiveView.DoorStation.Private
{
    using System;
    using System.Collections.Generic;
    using Axis.Core.DependencyInjection;
    
    /// <summary>
    /// Provides method to notify that a call has been answered or ended for a door station on a camera.
    /// </summary>
    [SingleInstance]
    internal class DoorStationCallNotifier : IDoorStationCallNotifier
    {
        /// <summary>
        /// A set, so repeated answers from one device count once and a single end clears it.
        /// </summary>
        private readonly ISet<string> devicesWithOngoingCall = new HashSet<string>();
        
        /// <inheritdoc />
        public event EventHandler FirstCall;

        /// <inheritdoc />
        public event EventHandler NoMoreCalls;

        /// <inheritdoc />
        public void NotifyCallAnswered(string serialNumber)
        {
            // FirstCall fires only on the transition from no calls to one, before the device is
            // recorded.
            if (this.devicesWithOngoingCall.Count == 0)
            {
                this.FirstCall?.Invoke(this, EventArgs.Empty);
            }

            this.devicesWithOngoingCall.Add(serialNumber);
        }

        /// <inheritdoc />
        public void NotifyCallEnded(string serialNumber)
        {
            // Ending a call on an unknown device is ignored by the set, but with no calls left
            // NoMoreCalls still fires again.
            this.devicesWithOngoingCall.Remove(serialNumber);
            if (this.devicesWithOngoingCall.Count == 0)
            {
                this.NoMoreCalls?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
