/*
 * Declares a metadata service contract with a single parameterless Start method.
 */
namespace CameraCompanion.Media.Metadata
{
    public interface IMetadataService
    {
        void Start();
    }
}
