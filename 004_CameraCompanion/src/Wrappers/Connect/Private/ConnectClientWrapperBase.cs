/*
 * Shared error check for the client wrappers: when a response has an error, it logs the calling
 * method's name, the status and the error info, then returns true. CallerMemberName supplies the
 * method name automatically.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using Axis.Core.Logging;

namespace CameraCompanion.Wrappers.Connect.Private
{
    internal abstract class ConnectClientWrapperBase
    {
        protected static bool CheckForError(global::NorraRia.Response response, [CallerMemberName] string method = "")
        {
            if (response.HasError)
            {
                Log.Error(string.Format(CultureInfo.InvariantCulture, "{0} failed. Status Code: {1}, Error {2}", method, response.Status, response.ErrorInfo));
                return true;
            }

            return false;
        }
    }
}
