namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api
{
    /// <summary>
    /// A user to add to or change on a NAS: name, password and quota in MB.
    /// </summary>
    internal class NewNasUser
    {
        public NewNasUser(string userName, string password, int quotaSize)
        {
            UserName = userName;
            Password = password;
            QuotaSize = quotaSize;
        }

        public string UserName { get; }

        public string Password { get; }

        public int QuotaSize { get; }
    }
}
