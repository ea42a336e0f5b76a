/*
 * Sets, and queries, which configuration item counts as selected.
 */
namespace CameraCompanion.Configuration.Private
{
    internal interface ISelectedConfigurationItemService
    {
        void SetSelected(IConfigurationItem configurationItem);

        bool IsSelected(IConfigurationItem configurationItem);
    }
}
