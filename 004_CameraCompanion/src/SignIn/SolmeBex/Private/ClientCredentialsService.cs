/*
 * Hands out one fixed client identifier and secret, wrapping them in a new ClientCredentials
 * object on every call; nothing is read or cached at runtime.
 */
using Axis.Web.OAuth;

using CameraCompanion.SignIn.SolmeBex.OAuth;

using System.Diagnostics.CodeAnalysis;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
    [ExcludeFromCodeCoverage]
    internal class ClientCredentialsService : IClientCredentialsService
    {
        private const string Identifier = "<client-id>";
        private const string Secret = "<client-secret>";

        public ClientCredentials GetClientCredentials()
        {
            return new ClientCredentials(Identifier, Secret);
        }
    }
}
