// Stand-in for the maker's Axis.Vapix image API on the simulated devices: draws a JPEG of the requested resolution
// (one of Properties.Image.Resolution, the first when none is asked for) showing the model, serial number and the
// device time, turned by Image.I<n>.Appearance.Rotation and mirrored when Image.I<n>.Appearance.MirrorEnabled is yes.
namespace Axis.Vapix.Image
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class ImageClient : IImageClient
    {
        public Task<byte[]> GetSnapshotAsync(VapixVideoSource videoSource, SnapshotOptions options, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var device = SimulatedDevices.Authorize(videoSource);
            var resolutions = (device.GetParameter("Properties.Image.Resolution") ?? "640x480").Split(',').Select(r => r.Trim()).ToList();
            var resolution = options?.Resolution ?? resolutions[0];
            if (!resolutions.Contains(resolution))
            {
                throw new VapixProtocolException($"Resolution {resolution} is not offered by {videoSource}.");
            }

            var size = resolution.Split('x').Select(int.Parse).ToArray();
            var image = $"Image.I{videoSource.VideoSourceIndex}.Appearance.";
            using (var bitmap = new Bitmap(size[0], size[1]))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(8, size[1] / 20f)))
                {
                    graphics.Clear(Color.DimGray);
                    graphics.FillRectangle(Brushes.SteelBlue, 0, 0, size[0] / 2, size[1]);
                    graphics.DrawString($"{device.Model} {device.SerialNumber} {device.UtcNow:u}", font, Brushes.White, 4, 4);
                }

                var rotation = device.GetParameter(image + "Rotation");
                bitmap.RotateFlip(rotation == "180" ? RotateFlipType.Rotate180FlipNone : RotateFlipType.RotateNoneFlipNone);
                if (string.Equals(device.GetParameter(image + "MirrorEnabled"), "yes", StringComparison.OrdinalIgnoreCase))
                {
                    bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
                }

                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Jpeg);
                    return Task.FromResult(stream.ToArray());
                }
            }
        }
    }
}
