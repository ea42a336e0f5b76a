/*
 * Creates a random GUID once per instance and returns it unchanged as the session ID.
 */
using Axis.Core.DependencyInjection;
using System;

namespace Common.Telemetry.Private
{
    [SingleInstance]
    internal class SessionIdProvider : ISessionIdProvider
    {
        public string SessionId { get; } = Guid.NewGuid().ToString();
    }
}
