/*
 * Base exception for door station notification application failures, wrapping an optional message
 * and inner exception.
 */
using System;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication
{
    public class DoorStationApplicationException : Exception
    {
        public DoorStationApplicationException(string message = null, Exception innerException = null)
        : base(message, innerException)
        { }
    }
}
