namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    internal interface IProductUpdateAddress
    {
        /// <summary>
        /// Address of the version feed, filled in with this version, OS and language.
        /// </summary>
        string UpdateServerAddress { get; }

        /// <summary>
        /// Web page where the product can be downloaded.
        /// </summary>
        string DownloadProductAddress { get; }
    }
}
