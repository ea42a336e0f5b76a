/*
 * Holds one selected configuration item in memory. IsSelected uses static object.Equals, so with
 * nothing selected, passing null returns true.
 */
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Configuration.Private
{
    [SingleInstance]
    internal class SelectedConfigurationItemService : ISelectedConfigurationItemService
    {
        private IConfigurationItem selectedConfigurationItem;

        public void SetSelected(IConfigurationItem configurationItem)
        {
            selectedConfigurationItem = configurationItem;
        }

        public bool IsSelected(IConfigurationItem configurationItem)
        {
            return Equals(selectedConfigurationItem, configurationItem);
        }
    }
}
