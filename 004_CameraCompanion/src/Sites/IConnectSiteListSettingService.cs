namespace CameraCompanion.Sites
{
    internal interface IConnectSiteListSettingService : ISiteListSettingService
    {
        /// <summary>
        /// Clear cached information about available sites
        /// </summary>
        void ClearSitesFromMemory();
    }
}
