/*
 * Holds a salt, a proxy address and a notification service host together as one immutable set of
 * values.
 */
using System;
using Axis.Web.Cryptography;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    internal class ConfigurationParameters
    {
        /// <summary>
        /// Stores the arguments as given, with no null or format checks.
        /// </summary>
        public ConfigurationParameters(Salt salt, Uri proxy, string notificationServiceHost)
        {
            Salt = salt;
            Proxy = proxy;
            NotificationServiceHost = notificationServiceHost;
        }

        public Salt Salt { get; }
        public Uri Proxy { get; }
        public string NotificationServiceHost { get; }
    }
}
