/*
 * Builds the JSON body for the notifier's configure call. A wrapper holding apiVersion, context
 * and method carries a parameters object with the salt, the notification host and, when a proxy is
 * known, the proxy's host and port.
 */
using Axis.Core.Contracts;
using Axis.Web.Cryptography;
using Newtonsoft.Json.Linq;
using System;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    internal static class JsonRequests
    {
        public static string CreateConfigurationRequest(Salt salt, Uri proxyAddress, string notificationServiceHost)
        {
            Parameter.RequiresNotNull(salt);
            Parameter.RequiresNotNullOrWhiteSpace(notificationServiceHost);

            dynamic request = new JObject();
            request.salt = salt.Value;
            request.notificationServiceNode = notificationServiceHost;
            if (proxyAddress != null)
            {
                dynamic proxyNode = new JObject();
                proxyNode.proxyType = "http1.0";
                proxyNode.proxyAddress = proxyAddress.Host;
                proxyNode.proxyPort = proxyAddress.Port;
                request.proxy = proxyNode;
            }

            dynamic requestNode = new JObject();
            requestNode.apiVersion = "1.0";
            requestNode.context = 1;
            requestNode.method = "configure";
            requestNode.parameters = request;
            // JObject.ToString writes indented JSON by default.
            return requestNode.ToString();
        }
    }
}
