// Stand-in for the maker's Axis.MediaStreaming library: video info frames (the 3x3 transform from metadata to video coordinates).
namespace Axis.MediaStreaming.ServerClientConnection
{
    using System;
    using System.Linq;

    public class Matrix
    {
        public Matrix(double[] elements)
        {
            Elements = elements;
        }

        /// <summary>Row-major 3x3.</summary>
        public double[] Elements { get; }
    }

    public class VideoInfo
    {
        public VideoInfo(double[] transformMetadataToVideo)
        {
            TransformMetadataToVideo = new Matrix(transformMetadataToVideo);
        }

        public Matrix TransformMetadataToVideo { get; }

        /// <summary>A video info frame carries nine little-endian doubles.</summary>
        public static VideoInfo FromMediaFrame(MediaFrame mediaFrame)
        {
            var data = mediaFrame.GetData();
            if (mediaFrame.MajorFormat != MajorFormat.VideoInfo || data.Length < 9 * sizeof(double))
            {
                throw new MediaException("Not a video info frame.");
            }

            return new VideoInfo(Enumerable.Range(0, 9).Select(i => BitConverter.ToDouble(data, i * sizeof(double))).ToArray());
        }

        public MediaFrame ToMediaFrame(DateTime startTime) =>
            new MediaFrame(MajorFormat.VideoInfo, startTime, TransformMetadataToVideo.Elements.SelectMany(BitConverter.GetBytes).ToArray());
    }

    public class VideoInfoEventArgs : EventArgs
    {
        public VideoInfoEventArgs(VideoInfo videoInfo)
        {
            VideoInfo = videoInfo;
        }

        public VideoInfo VideoInfo { get; }
    }
}
