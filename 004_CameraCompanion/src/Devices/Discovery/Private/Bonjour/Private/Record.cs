/*
 * Holds one parsed resource record: its name as raw bytes (not split, unlike Question), its
 * two-byte type and class, the TTL, the data bytes, and Length, the total bytes it used from the
 * start of its name. BonjourParser compares Type with the PacketData codes and reads Data
 * according to that type.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour.Private
{
    using Axis.Core.Contracts;

    internal class Record
    {
        public Record(byte[] name, byte[] type, byte[] className, int timeToLive, byte[] data, int length)
        {
            Parameter.RequiresNotNull(name);
            Parameter.RequiresNotNull(type);
            Parameter.RequiresNotNull(className);
            Parameter.RequiresNotNull(data);
            Name = name;
            Type = type;
            ClassName = className;
            TimeToLive = timeToLive;
            Data = data;
            Length = length;
        }

        public byte[] Name { get; private set; }

        public byte[] Type { get; private set; }

        public byte[] ClassName { get; private set; }

        public int TimeToLive { get; private set; }

        public byte[] Data { get; private set; }

        public int Length { get; private set; }
    }
}
