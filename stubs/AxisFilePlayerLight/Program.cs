// Stand-in for the maker's AXIS File Player, the program an export copies beside its files. It plays nothing: it lists
// what a file written by the AXISFILEWRITERLib stand-in holds (media types, samples per stream, attributes).
namespace AxisFilePlayerLight
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: AxisFilePlayerLight <exported file>");
                return 1;
            }

            using (var reader = new BinaryReader(File.OpenRead(args[0])))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "AXFW")
                {
                    Console.WriteLine("Not an exported file.");
                    return 2;
                }

                Console.WriteLine(reader.ReadInt32() == 0 ? "Format: ASF" : "Format: MP4");
                Console.WriteLine("Media: " + Encoding.ASCII.GetString(reader.ReadBytes(reader.ReadInt32())).Trim().Replace("\n", ", "));
                var samples = new Dictionary<int, int>();
                ulong last = 0;
                int streamType;
                while ((streamType = reader.ReadInt32()) != -1)
                {
                    last = Math.Max(last, reader.ReadUInt64());
                    reader.ReadInt32();
                    reader.ReadBytes(reader.ReadInt32());
                    samples[streamType] = samples.TryGetValue(streamType, out var n) ? n + 1 : 1;
                }

                foreach (var stream in samples)
                {
                    Console.WriteLine($"{(stream.Key == 0 ? "Video" : "Audio")} samples: {stream.Value}");
                }

                Console.WriteLine($"Length: {TimeSpan.FromTicks((long)last)}");
                Console.WriteLine(reader.ReadString());
            }

            return 0;
        }
    }
}
