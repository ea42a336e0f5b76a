/*
 * Fetches a camera's parameter tree for one image source index, passed as a plain uint.
 */
using System.Threading.Tasks;
using Axis.Vapix.Param.ParameterDefinitions;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsParamterTreeRetriever
    {
        Task<ParameterTree> RetrieveAsync(Camera camera, uint imageSourceIndex);
    }
}
