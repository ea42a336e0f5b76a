using Common.Settings;

namespace CameraCompanion.SignIn.SolmeBex.OAuth
{
    /// <summary>
    /// The stored (protected) token of the vendor account.
    /// </summary>
    internal interface ITokenCredentialsSetting : IReadWriteSetting<OAuthCredentials>
    {
    }
}
