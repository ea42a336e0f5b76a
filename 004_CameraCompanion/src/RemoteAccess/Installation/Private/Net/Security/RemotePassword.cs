namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security
{
    /// <summary>
    /// The password made for the device's cloud user, with the salt it goes with. The device signs
    /// the password text it is sent.
    /// </summary>
    internal class RemotePassword
    {
        public RemotePassword(string password, string salt)
        {
            Password = password;
            Salt = salt;
        }

        public string Password { get; }

        public string Salt { get; }

        public override string ToString() => Password;
    }
}
