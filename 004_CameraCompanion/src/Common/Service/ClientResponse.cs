/*
 * Wraps a call result with a success flag, so a failure can be told apart from a success whose
 * result is null or default.
 */
namespace CameraCompanion.Common.Service
{
    public class ClientResponse<T>
    {
        private readonly T result;
        private readonly bool success;

        public ClientResponse(T result)
        {
            this.result = result;
            this.success = true;
        }

        private ClientResponse(T result, bool success)
        {
            this.result = result;
            this.success = success;
        }

        public static ClientResponse<T> FailedResponse => new ClientResponse<T>(default!, false);

        /// <summary>
        /// On failure, the out value is default and the method returns false.
        /// </summary>
        public bool TryGetResponse(out T response)
        {
            response = result;
            return success;
        }
    }
}
