namespace CameraCompanion.Cameras.Rotation.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Wrappers.Vapix.Param;
    using Parameters = Axis.Vapix.Parameters;

    /// <summary>
    /// Turns the image of a camera's video source to the next rotation the device offers
    /// (Properties.Image.Rotation, in degrees clockwise), wrapping around at either end.
    /// </summary>
    internal class RotationService : IRotationService
    {
        private readonly IParamClientWrapper paramClientWrapper;

        public RotationService(IParamClientWrapper paramClientWrapper)
        {
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task RotateAsync(Camera camera, RotationDirection direction)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var rotationParameter = Parameters.Image.I((int)camera.VideoSourceIndex).Rotation;
            var response = await paramClientWrapper.GetParametersAsync(camera.Device, new[] { Parameters.Properties.Image.Rotation, rotationParameter }, CancellationToken.None);
            var supported = ParseRotations(response[Parameters.Properties.Image.Rotation]);
            int.TryParse(response[rotationParameter], NumberStyles.Integer, CultureInfo.InvariantCulture, out var current);
            if (supported.Count < 2)
            {
                Log.Warn($"{camera} offers no other rotation than {current}.");
                return;
            }

            var next = direction == RotationDirection.Clockwise
                ? supported.Where(r => r > current).DefaultIfEmpty(supported.First()).First()
                : supported.Where(r => r < current).DefaultIfEmpty(supported.Last()).Last();
            Log.Info($"Rotating {camera} {direction} from {current} to {next}.");
            await paramClientWrapper.SetParametersAsync(camera.Device, new NameValueCollection { { rotationParameter, next.ToString(CultureInfo.InvariantCulture) } }, CancellationToken.None);
        }

        private static IReadOnlyList<int> ParseRotations(string rotations)
            => (rotations ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => int.TryParse(r.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var degrees) ? degrees : -1)
                .Where(degrees => degrees >= 0)
                .OrderBy(degrees => degrees)
                .ToList();
    }
}
