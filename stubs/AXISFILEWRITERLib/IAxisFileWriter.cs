// Stand-in for the maker's AXIS File Writer COM library: writes exported media to a file.
namespace AXISFILEWRITERLib
{
    public interface IAxisFileWriter
    {
        FileFormat FileFormat { get; set; }

        bool AddSignature { get; set; }

        string SignaturePassword { get; set; }

        IAxisAttributeStore AttributeStore { get; }

        bool CheckRecordingCapability();

        void BeginRecord(string filePath, byte[] mediaType);

        void WriteStreamSample(int streamType, ulong sampleTime, int flags, byte[] data);

        void EndRecording();
    }
}
