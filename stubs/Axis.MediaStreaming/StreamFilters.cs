// Stand-in for the maker's Axis.MediaStreaming library: the stock filters a chain is built from.
// Frames are written to the client as: 1 byte MajorFormat, 8 bytes StartTime ticks, 4 bytes length, data (little endian).
namespace Axis.MediaStreaming
{
    using System;
    using System.Collections.Concurrent;
    using System.Globalization;
    using System.Text;
    using System.Threading;

    public delegate void TargetWriter(byte[] bytes, int offset, int count);

    public class TargetWriteFilter
    {
        private readonly TargetWriter targetWriter;

        public TargetWriteFilter(TargetWriter targetWriter)
        {
            this.targetWriter = targetWriter ?? throw new ArgumentNullException(nameof(targetWriter));
        }

        public void Write(byte[] bytes, int offset, int count) => targetWriter(bytes, offset, count);
    }

    /// <summary>Serializes every frame onto the byte target.</summary>
    public class MediaFrameStreamWriter : IWriteFilter<MediaFrame>
    {
        public TargetWriteFilter Output { get; set; }

        public void Start()
        {
            if (Output == null)
            {
                throw new InvalidOperationException("Missing output.");
            }
        }

        public void Stop()
        {
        }

        public FilterInfo GetFilterInfo() => new FilterInfo(nameof(MediaFrameStreamWriter), 1);

        public void Write(MediaFrame item)
        {
            var data = item.GetData();
            var bytes = new byte[13 + data.Length];
            bytes[0] = (byte)item.MajorFormat;
            BitConverter.GetBytes(item.StartTime.Ticks).CopyTo(bytes, 1);
            BitConverter.GetBytes(data.Length).CopyTo(bytes, 9);
            data.CopyTo(bytes, 13);
            Output.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>Writes a Generic "EOS" frame when the stream stops.</summary>
    public class EndOfStreamFrameWriter : PassFilter
    {
        public override void Stop()
        {
            RequireOutput().Write(new MediaFrame(MajorFormat.Generic, DateTime.UtcNow, Encoding.ASCII.GetBytes("EOS")));
            base.Stop();
        }
    }

    /// <summary>Writes a Generic stream info frame (duration, position, speed, buffer) ahead of the media.</summary>
    public class StreamInfoWriter : PassFilter
    {
        private readonly string info;

        public StreamInfoWriter()
            : this(TimeSpan.Zero, TimeSpan.Zero, 1.0, TimeSpan.Zero)
        {
        }

        public StreamInfoWriter(TimeSpan duration, TimeSpan initialPosition, double speed, TimeSpan buffer)
        {
            info = string.Format(CultureInfo.InvariantCulture, "duration={0};position={1};speed={2};buffer={3}", duration, initialPosition, speed, buffer);
        }

        public override void Start()
        {
            base.Start();
            RequireOutput().Write(new MediaFrame(MajorFormat.Generic, DateTime.UtcNow, Encoding.ASCII.GetBytes(info)));
        }
    }

    /// <summary>Hands frames to Output on its own thread; when full, the oldest frame is dropped.</summary>
    public class AsynchronousFrameBuffer : PassFilter
    {
        private readonly int capacity;
        private BlockingCollection<MediaFrame> queue;
        private Thread worker;
        private Exception workerError;

        public AsynchronousFrameBuffer(int capacity)
        {
            this.capacity = capacity;
        }

        public override void Start()
        {
            base.Start();
            queue = new BlockingCollection<MediaFrame>(new ConcurrentQueue<MediaFrame>());
            worker = new Thread(Run) { IsBackground = true, Name = nameof(AsynchronousFrameBuffer) };
            worker.Start();
        }

        public override void Write(MediaFrame item)
        {
            if (workerError != null)
            {
                throw workerError;
            }

            while (queue.Count >= capacity && queue.TryTake(out _))
            {
            }

            queue.Add(item);
        }

        public override void Stop()
        {
            queue.CompleteAdding();
            worker.Join();
            base.Stop();
        }

        private void Run()
        {
            try
            {
                foreach (var frame in queue.GetConsumingEnumerable())
                {
                    Output.Write(frame);
                }
            }
            catch (Exception e)
            {
                workerError = e;
            }
        }
    }

    /// <summary>Drops audio and video frames stamped before the start time.</summary>
    public class FramePreRoller : PassFilter
    {
        private readonly DateTime startTime;

        public FramePreRoller(DateTime startTime)
        {
            this.startTime = startTime;
        }

        public override void Write(MediaFrame item)
        {
            if ((item.MajorFormat == MajorFormat.Video || item.MajorFormat == MajorFormat.Audio) && item.StartTime < startTime)
            {
                return;
            }

            base.Write(item);
        }
    }

    /// <summary>Passes frames on; the first frame's distance from the start time is checked against the threshold.</summary>
    public class MediaStartTimeVerifier : PassFilter
    {
        private readonly DateTime startTime;
        private readonly TimeSpan threshold;
        private bool isChecked;

        public MediaStartTimeVerifier(DateTime startTime, TimeSpan threshold)
        {
            this.startTime = startTime;
            this.threshold = threshold;
        }

        public bool IsStartTimeDeviating { get; private set; }

        public override void Write(MediaFrame item)
        {
            if (!isChecked && item.MajorFormat == MajorFormat.Video)
            {
                isChecked = true;
                IsStartTimeDeviating = (item.StartTime - startTime).Duration() > threshold;
            }

            base.Write(item);
        }
    }

    /// <summary>Orders frames of several sources by time; the stand-in source delivers them in order already.</summary>
    public class MediaFrameInterleaver : PassFilter
    {
        public MediaFrameInterleaver(int maxQueueLength)
        {
            MaxQueueLength = maxQueueLength;
        }

        public int MaxQueueLength { get; }
    }
}
