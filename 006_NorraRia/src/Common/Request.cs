/*
 * Pairs a required non-null target Uri with a string payload that defaults to empty for requests
 * without a body.
 */
using System;
using Axis.Core.Contracts;

namespace NorraRia.Common
{
    internal class Request
    {
        public Request(Uri uri, string payload = "")
        {
            Parameter.RequiresNotNull(uri);
            
            Uri = uri;
            Payload = payload;
        }

        public Uri Uri { get; }

        public string Payload { get; }
    }
}
