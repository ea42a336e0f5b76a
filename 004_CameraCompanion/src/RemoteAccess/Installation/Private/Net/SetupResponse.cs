using System.Text;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    /// <summary>
    /// One reply of the one-time setup protocol: its code and the bytes that came with it.
    /// </summary>
    internal class SetupResponse
    {
        public SetupResponse(ResponseCode responseCode, byte[] rawMessage)
        {
            ResponseCode = responseCode;
            RawMessage = rawMessage ?? new byte[0];
        }

        public ResponseCode ResponseCode { get; }

        public byte[] RawMessage { get; }

        public string Message => Encoding.UTF8.GetString(RawMessage);
    }
}
