using Common.Settings;

namespace CameraCompanion.SignIn.SolmeBex.OAuth
{
    /// <summary>
    /// Setting kept by <c>Settings.TokenCredentialsSetting</c>.
    /// </summary>
    internal interface ITokenCredentialsSetting : IReadWriteSetting<OAuthCredentials>
    {
    }
}
