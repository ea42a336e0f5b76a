/*
 * Tells on how many cameras an account exists, or Unknown.
 */
namespace CameraCompanion.Sites.Access.User.Private.CameraUsers {
    internal enum AccountExist { 
        Unknown,
        OnNoCameras,
        OnAllCameras,
        OnSomeCameras        
    }
}
