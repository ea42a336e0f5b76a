using System;
using System.Runtime.InteropServices;
using Axis.MediaStreaming;
using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    /// <summary>
    /// Decodes H.264 frames with a DirectX media object decoder and hands each decoded picture on as
    /// a JPEG frame. The decoder gets an H.264 input type up front; its YUY2 output type is set once
    /// it knows the picture size (after the first frames), and the pictures are taken out after
    /// every input frame.
    /// </summary>
    internal class MediaFrameTranscoder : IMediaFrameTranscoder
    {
        internal static readonly Guid MediaTypeVideo = new Guid("73646976-0000-0010-8000-00AA00389B71");
        internal static readonly Guid MediaSubTypeH264 = new Guid("34363248-0000-0010-8000-00AA00389B71");
        internal static readonly Guid MediaSubTypeYuy2 = new Guid("32595559-0000-0010-8000-00AA00389B71");
        internal static readonly Guid FormatVideoInfo = new Guid("05589F80-C356-11CE-BF01-00AA0055595A");
        private const int SFalse = 1;
        private const int DmoENotAccepting = unchecked((int)0x80040204);
        /// <summary>
        /// Offsets of biWidth and biHeight in a VIDEOINFOHEADER (two RECTs, bit rates and frame time
        /// come first, then the BITMAPINFOHEADER).
        /// </summary>
        private const int WidthOffset = 52;
        private const int HeightOffset = 56;

        private readonly IMediaObject decoder;
        private readonly IJpegEncoder jpegEncoder;
        private readonly IWriteFilter<MediaFrame> outputFilter;
        private bool isOutputTypeSet;
        private int width;
        private int height;
        private DateTime lastInputTime;

        public MediaFrameTranscoder(IMediaObject decoder, IJpegEncoder jpegEncoder, IWriteFilter<MediaFrame> outputFilter)
        {
            this.decoder = decoder;
            this.jpegEncoder = jpegEncoder;
            this.outputFilter = outputFilter;

            var inputType = new AmMediaType { MajorType = MediaTypeVideo, SubType = MediaSubTypeH264, FormatType = Guid.Empty };
            Check(decoder.SetInputType(0, inputType, DmoSetTypeFlags.None), "set the H.264 input type");
        }

        public void Transcode(MediaFrame mediaFrame)
        {
            lastInputTime = mediaFrame.StartTime;
            var flags = DmoInputDataBufferFlags.Time | (mediaFrame.IsSyncPoint ? DmoInputDataBufferFlags.SyncPoint : DmoInputDataBufferFlags.None);
            using (var inputBuffer = new MediaBuffer(mediaFrame.GetData()))
            {
                var result = decoder.ProcessInput(0, inputBuffer, flags, mediaFrame.StartTime.Ticks, 0);
                if (result == DmoENotAccepting)
                {
                    // The decoder still holds pictures: take them out, then it takes the frame.
                    TakeOutput();
                    result = decoder.ProcessInput(0, inputBuffer, flags, mediaFrame.StartTime.Ticks, 0);
                }

                Check(result, "decode a frame");
            }

            TakeOutput();
        }

        public void FlushDecoder()
        {
            Check(decoder.Discontinuity(0), "end the stream");
            TakeOutput();
        }

        private void TakeOutput()
        {
            if (!isOutputTypeSet && !TrySetOutputType())
            {
                return;
            }

            while (true)
            {
                Check(decoder.GetOutputSizeInfo(0, out var size, out _), "read the picture size");
                using (var outputBuffer = new MediaBuffer(size))
                {
                    var outputBuffers = new[] { new DmoOutputDataBuffer { buffer = outputBuffer } };
                    var result = decoder.ProcessOutput(DmoProcessOutputFlags.None, 1, outputBuffers, out _);
                    if (result == SFalse)
                    {
                        return;
                    }

                    Check(result, "take a decoded picture");
                    outputBuffer.GetBufferAndLength(out var picture, out var length);
                    if (length > 0)
                    {
                        var time = outputBuffers[0].status.HasFlag(DmoOutputDataBufferFlags.Time)
                            ? new DateTime(outputBuffers[0].timestamp, lastInputTime.Kind)
                            : lastInputTime;
                        outputFilter.Write(new JpegFrame(time, jpegEncoder.Encode(picture, length, width, height)));
                    }

                    if (!outputBuffers[0].status.HasFlag(DmoOutputDataBufferFlags.InComplete))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the decoder's YUY2 output type; false while the decoder offers no types yet.
        /// </summary>
        private bool TrySetOutputType()
        {
            for (var index = 0; ; index++)
            {
                var outputType = new AmMediaType();
                if (decoder.GetOutputType(0, index, outputType) != 0)
                {
                    return false;
                }

                try
                {
                    if (outputType.SubType != MediaSubTypeYuy2)
                    {
                        continue;
                    }

                    Check(decoder.SetOutputType(0, outputType, DmoSetTypeFlags.None), "set the YUY2 output type");
                    if (outputType.FormatType == FormatVideoInfo && outputType.FormatPointer != IntPtr.Zero)
                    {
                        width = Marshal.ReadInt32(outputType.FormatPointer, WidthOffset);
                        height = Math.Abs(Marshal.ReadInt32(outputType.FormatPointer, HeightOffset));
                    }

                    isOutputTypeSet = true;
                    return true;
                }
                finally
                {
                    if (outputType.FormatPointer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(outputType.FormatPointer);
                    }
                }
            }
        }

        private static void Check(int result, string action)
        {
            if (result < 0)
            {
                throw new MediaException($"The decoder could not {action} (0x{result:X8}).");
            }
        }
    }
}
