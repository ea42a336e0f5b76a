/*
 * Turns a JSON configuration response into a ConfigurationResult for the given device. The
 * response must hold a "data" object with "nsKeyHash", "secret" and "eventTypes"; a missing "data"
 * or any missing field is logged as a warning and raised as DoorStationApplicationException.
 */
using System;
using System.Collections.Generic;
using CameraCompanion.Devices;
using Newtonsoft.Json;
using Axis.Core.Logging;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    internal static class ConfigurationResponseParser
    {
        public static ConfigurationResult Parse(Device device, string response)
        {
            // Dynamic access lets missing members read as null instead of failing, which the
            // checks below rely on.
            dynamic jsonData = JsonConvert.DeserializeObject(response);
            var responseData = jsonData.data;
            if (responseData == null)
            {
                ThrowDoorStationApplicationException("Could not deserialize JSON response.");
            }
            string nskeyHash = responseData.nsKeyHash;
            string secret    = responseData.secret;
            var eventTypeChosen = responseData.eventTypes;
            // Only null is caught here; an empty string or an empty "eventTypes" array passes,
            // then fails ConfigurationResult's whitespace or Count > 0 requirement.
            if (nskeyHash == null || secret == null || eventTypeChosen == null)
            {
               ThrowDoorStationApplicationException("Could not deserialize JSON response.");
            }
            // For example, {"data":{"nsKeyHash":"h","secret":"s","eventTypes":["a"]}} gives hash
            // "h", secret "s" and one event name "a".
            return new ConfigurationResult(device, nskeyHash, secret, eventTypeChosen.ToObject<List<string>>());
        }

        /// <summary>
        /// Always throws, so callers stop at their check.
        /// </summary>
        private static void ThrowDoorStationApplicationException(string message, Exception e = null)
        {
            Log.Warn(message);
            throw new DoorStationApplicationException(message, e);
        }
    }
}
