/*
 * Exposes string Id and ParentId, the two members the tree builder's constraint relies on.
 */
namespace CameraCompanion.SignIn.OpenId.Tree
{
    public interface ITreeValue
    {
        string Id { get; }
        string ParentId { get; }
    }
}
