/*
 * Contract that stores a session identifier from redirect data and reports the result as a
 * boolean.
 */
using CameraCompanion.SignIn.OpenId.Web;

namespace CameraCompanion.SignIn.OpenId
{
    public interface IOpenIdStoreSessionInMemoryService
    {
        bool StoreSessionId(RedirectData redirectData);
    }
}
