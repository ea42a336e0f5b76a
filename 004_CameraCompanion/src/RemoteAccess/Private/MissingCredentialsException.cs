using System;

namespace CameraCompanion.RemoteAccess.Private
{
    /// <summary>
    /// Remote access was set up without a signed-in vendor account.
    /// </summary>
    [Serializable]
    internal class MissingCredentialsException : RemoteAccessSetupException
    {
        public MissingCredentialsException(string message)
            : base(message)
        {
        }
    }
}
