/*
 * Single-instance holder of a secret built from a new GUID at construction, so it stays fixed for
 * the instance's life and differs between instances.
 */
using System;
using Axis.Core.DependencyInjection;

namespace Common.Security
{
    [SingleInstance]
    [Implements(typeof (ISharedSecretService))]
    internal class SharedSecretService : ISharedSecretService
    {
        private readonly SharedSecret secret;

        public SharedSecretService()
        {
            secret = new SharedSecret(Guid.NewGuid().ToString());
        }

        public SharedSecret GetSecret()
        {
            return secret;
        }
    }
}
