/*
 * Gathers the parameter paths from every registered path provider for a camera's image and image
 * source. It then fetches their definitions from the device as one parameter tree while a progress
 * dialog is shown. If the combined request fails with a protocol error, each path is requested
 * alone, failing paths are skipped, and the results are merged into the first tree that came back.
 * A VapixException while awaiting the fetch is logged and rethrown.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Param.ParameterDefinitions;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Properties;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Devices;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal class ImageSettingsParamterTreeRetriever : IImageSettingsParamterTreeRetriever
    {
        private readonly IEnumerable<IImageSettingsParameterPaths> imageSettingsParameterPaths;
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IProgressService progressService;

        public ImageSettingsParamterTreeRetriever(
            IEnumerable<IImageSettingsParameterPaths> imageSettingsParameterPaths,
            IParamClientWrapper paramClientWrapper,
            IProgressService progressService)
        {
            this.imageSettingsParameterPaths = imageSettingsParameterPaths;
            this.paramClientWrapper = paramClientWrapper;
            this.progressService = progressService;
        }

        public async Task<ParameterTree> RetrieveAsync(Camera camera, uint imageSourceIndex)
        {
            camera.RequiresNotNull(nameof(camera));

            // The uint source index becomes an ImageSourceIndex through that struct's implicit
            // conversion.
            IReadOnlyList<string> parameters = GetParameterList((ImageIndex)camera.VideoSourceIndex, imageSourceIndex);

            // Started before the dialog opens; the dialog is given the running task to wait on.
            Task<ParameterTree> parameterTreeTask = GetParameterTreeAsync(camera.Device, parameters);
            try
            {
                ParameterTree parameterTree = await progressService
                    .ShowProgressDialogAsync(
                        parameterTreeTask,
                        Resources.ImageSettingsTitle,
                        Resources.ImageSettingsProgressDescription);

                return parameterTree;
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to get parameter definitions for {camera}, {ex}");
                // Rethrows after logging, keeping the original stack, so callers still see the
                // failure.
                throw;
            }
        }

        private IReadOnlyList<string> GetParameterList(
            ImageIndex imageIndex, ImageSourceIndex imageSourceIndex)
        {
            // Flattens every provider's paths in provider order; duplicate paths are kept.
            IReadOnlyList<string> allParameters = imageSettingsParameterPaths
                .Select(provider => provider.GetAllParameterPaths(imageIndex, imageSourceIndex))
                .SelectMany(p => p)
                .ToReadOnlyList();

            return allParameters;
        }

        private async Task<ParameterTree> GetParameterTreeAsync(Device device, IReadOnlyList<string> parameters)
        {
            try
            {
                return await GetParameterDefinitionsAsync(device, parameters);
            }
            catch (VapixProtocolException)
            {
                // Camera has probably one of the parameters needed missing, try to request each parameter alone
                Log.Info($"Failed to get parameter definitions, trying again with separate requests.");
                return await GetParameterTreesSeparatelyAsync(device, parameters);
            }
        }

        private Task<ParameterTree> GetParameterDefinitionsAsync(Device device, IReadOnlyList<string> parameters)
        {
            // Always passes CancellationToken.None, so the request cannot be cancelled from here.
            return paramClientWrapper.GetParameterDefinitionsAsync(device, parameters, CancellationToken.None);
        }

        private async Task<ParameterTree> GetParameterTreesSeparatelyAsync(
            Device device, IEnumerable<string> parameters)
        {
            // Stays null, and null is returned, when the list is empty or every single request
            // fails.
            ParameterTree mergedParameterTree = null;
            foreach (string parameter in parameters)
            {
                ParameterTree parameterTree = await GetParameterDefinitionsAsync(device, parameter);
                if (parameterTree != null)
                {
                    if (mergedParameterTree == null)
                    {
                        mergedParameterTree = parameterTree;
                    }
                    else
                    {
                        // Each tree after the first contributes only its root's first child,
                        // appended under the first tree's root. Example: paths A, B and C where B
                        // fails: the tree for A is kept, and the first root child of C's tree is
                        // added to it.
                        Node node = parameterTree.RootNode.Children.FirstOrDefault();
                        if (node != null)
                        {
                            mergedParameterTree.RootNode.Children.Add(node);
                        }
                    }
                }
            }

            return mergedParameterTree;
        }

        private async Task<ParameterTree> GetParameterDefinitionsAsync(Device device, string parameter)
        {
            try
            {
                return await paramClientWrapper.GetParameterDefinitionsAsync(device, parameter, CancellationToken.None);
            }
            catch (VapixProtocolException)
            {
                // Camera has probably one of the parameters missing
                Log.Warn($"Protocol error when getting parameter {parameter}, possibly it's missing.");
                // A null result makes the merge loop skip this path.
                return null;
            }
        }
    }
}
