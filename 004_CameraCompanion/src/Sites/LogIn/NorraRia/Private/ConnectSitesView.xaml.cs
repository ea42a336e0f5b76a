namespace CameraCompanion.Sites.LogIn.NorraRia.Private
{
    /// <summary>
    /// Cloud sites page: pick a site and log in, or set up a new one.
    /// </summary>
    internal partial class ConnectSitesView
    {
        public ConnectSitesView()
        {
            InitializeComponent();
        }
    }
}
