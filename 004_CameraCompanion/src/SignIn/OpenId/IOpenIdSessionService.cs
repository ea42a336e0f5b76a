/*
 * Contract with one method that returns a session identifier as a string.
 */
namespace CameraCompanion.SignIn.OpenId
{
    public interface IOpenIdSessionService
    {
        string GetSessionId();
    }
}
