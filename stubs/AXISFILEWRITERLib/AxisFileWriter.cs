// Stand-in for the maker's AXIS File Writer COM library. The real library muxes into ASF or MP4; this one writes a
// plain container of its own: a text header (format, attributes, signature flag), then each sample as
// stream type, sample time, flags, length and bytes, so an export produces a file holding every frame.
namespace AXISFILEWRITERLib
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    public class AxisFileWriter : IAxisFileWriter
    {
        private readonly AxisAttributeStore attributeStore = new AxisAttributeStore();
        private FileStream file;
        private BinaryWriter writer;

        public FileFormat FileFormat { get; set; }

        public bool AddSignature { get; set; }

        public string SignaturePassword { get; set; }

        public IAxisAttributeStore AttributeStore => attributeStore;

        public bool CheckRecordingCapability() => true;

        public void BeginRecord(string filePath, byte[] mediaType)
        {
            if (file != null)
            {
                throw new COMException("A recording is already in progress.");
            }

            file = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            writer = new BinaryWriter(file);
            writer.Write(Encoding.ASCII.GetBytes("AXFW"));
            writer.Write((int)FileFormat);
            writer.Write(mediaType?.Length ?? 0);
            writer.Write(mediaType ?? new byte[0]);
        }

        public void WriteStreamSample(int streamType, ulong sampleTime, int flags, byte[] data)
        {
            if (writer == null)
            {
                throw new COMException("No recording in progress.");
            }

            writer.Write(streamType);
            writer.Write(sampleTime);
            writer.Write(flags);
            writer.Write(data.Length);
            writer.Write(data);
        }

        public void EndRecording()
        {
            if (writer == null)
            {
                return;
            }

            // The attributes are known only once the export ends, so they close the file.
            var trailer = string.Join("\n", attributeStore.Values.Select(a => $"{a.Key}={Convert.ToString(a.Value, System.Globalization.CultureInfo.InvariantCulture)}"))
                          + $"\nSigned={AddSignature}";
            writer.Write(-1);
            writer.Write(trailer);
            writer.Dispose();
            file.Dispose();
            writer = null;
            file = null;
        }
    }
}
