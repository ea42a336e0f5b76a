/*
 * Holds a target URI and a body; the body defaults to empty for requests without payload, and the
 * URI must not be null.
 */
using System;

using Axis.Core;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration.Private
{
    internal class Request
    {
        public Request(Uri uri, string payload = "")
        {
            Parameter.RequiresNotNull(uri, nameof(uri));

            Uri = uri;
            Payload = payload;
        }

        public Uri Uri { get; }

        public string Payload { get; }
    }
}
