namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api
{
    /// <summary>
    /// A user listed by a NAS, with the part of its quota in use (-1 when unknown).
    /// </summary>
    internal class NasUser : NewNasUser
    {
        public NasUser(string userName, string password, int quotaSize, int quotaUsedSize)
            : base(userName, password, quotaSize)
        {
            QuotaUsedSize = quotaUsedSize;
        }

        public int QuotaUsedSize { get; }
    }
}
